// Stand-in for the ad switcher SDK (an ad service, not rebuilt): loads and shows are printed; the config server is not reached.
using System;
using UnityEngine;

namespace GeneralAds.Common
{
    public class AdConfig
    {
        public string AdName { get; internal set; }
    }

    public sealed class BannerAdSize
    {
        public static readonly BannerAdSize Size_300x250 = new BannerAdSize(300, 250);
        public static readonly BannerAdSize Size_320x50 = new BannerAdSize(320, 50);
        internal readonly Vector2 size;

        private BannerAdSize(float width, float height)
        {
            size = new Vector2(width, height);
        }
    }

    public enum BannerAdAlign
    {
        TopCenter,
        BottomCenter
    }

    public class BannerAdMargin
    {
        public static readonly BannerAdMargin Zero = new BannerAdMargin();
        public float Top;
    }

    public class AdSwitcherConfigLoader
    {
        public static readonly AdSwitcherConfigLoader Instance = new AdSwitcherConfigLoader();
        internal string url;

        /// <summary>Remembers the config URL; a null or empty one leaves no load started.</summary>
        public void StartLoad(string configUrl)
        {
            url = configUrl;
            Debug.Log("ad config " + configUrl);
        }
    }

    /// <summary>What interstitials and banners share: the click handler, and the ad last shown.</summary>
    public abstract class AdSwitcherAd
    {
        private static AdSwitcherAd shown;
        internal static bool skipNextVideo;
        protected readonly AdSwitcherConfigLoader loader;
        protected readonly string name;
        private Action<AdConfig> clicked;

        protected AdSwitcherAd(AdSwitcherConfigLoader loader, string name)
        {
            this.loader = loader;
            this.name = name;
        }

        // The network that served the ad: ADSWITCHER_AD_NAME, else AdMob.
        protected static AdConfig Config
        {
            get { return new AdConfig { AdName = Environment.GetEnvironmentVariable("ADSWITCHER_AD_NAME") ?? "AdMob" }; }
        }

        public void SetAdClickedHandler(Action<AdConfig> handler)
        {
            clicked = handler;
        }

        protected void Shown(bool visible)
        {
            shown = visible ? this : shown == this ? null : shown;
            Debug.Log("ad " + (visible ? "show " : "hide ") + name);
        }

        /// <summary>For tests and tries: the user taps the ad last shown. False when none is.</summary>
        public static bool TapShownAd()
        {
            shown?.clicked?.Invoke(Config);
            return shown != null;
        }

        /// <summary>For tests and tries: the user skips the next video.</summary>
        public static void SkipNextVideo()
        {
            skipNextVideo = true;
        }
    }

    public class AdSwitcherInterstitial : AdSwitcherAd
    {
        private Action<AdConfig, bool, bool> closed;

        public AdSwitcherInterstitial(AdSwitcherConfigLoader loader, string name) : base(loader, name)
        {
        }

        public void SetAdClosedHandler(Action<AdConfig, bool, bool> handler)
        {
            closed = handler;
        }

        /// <summary>Shows, then closes: the handler gets whether a config load was started, and whether it was skipped.</summary>
        public void Show()
        {
            Shown(true);
            var skipped = skipNextVideo;
            skipNextVideo = false;
            closed?.Invoke(Config, !string.IsNullOrEmpty(loader.url), skipped);
        }
    }

    public class AdSwitcherBannerView : AdSwitcherAd
    {
        private readonly BannerAdSize size;

        public AdSwitcherBannerView(AdSwitcherConfigLoader loader, string name, BannerAdSize size, BannerAdAlign align, BannerAdMargin margin) : base(loader, name)
        {
            this.size = size;
        }

        public Vector2 GetScreenSize()
        {
            return new Vector2(Screen.width, Screen.height);
        }

        public Vector2 GetSize()
        {
            return size.size;
        }

        public void SetPosition(BannerAdAlign align, BannerAdMargin margin)
        {
            Debug.Log("ad position " + name + " " + align + " top=" + margin.Top);
        }

        public void Load(bool show)
        {
            Debug.Log("ad load " + name);
            if (show)
            {
                Show();
            }
        }

        public void Show()
        {
            Shown(true);
        }

        public void Hide()
        {
            Shown(false);
        }
    }
}
