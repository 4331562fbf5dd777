/*
 * Wraps the game's ad placements behind static calls that share one config loader: three
 * interstitial placements (one of them public, for video hints), a rectangle and a banner.
 * Initialize starts loading the config from the given URL and then positions the rectangle. Every
 * show, hide and load call except HideBanner returns at once when HasRemoveAdsItem is set. Click
 * handlers report ad revenue tagged with the caller's level and stage numbers.
 */
using System;
using OneLine.Analytics;
using GeneralAds.Common;
using UnityEngine;

public static class AdSwitcher
{
  public static readonly bool iOSReviewMode = false;
  public static readonly AdSwitcherInterstitial VideoHint = new AdSwitcherInterstitial(AdSwitcherConfigLoader.Instance, "video_hint");
  private static readonly AdSwitcherInterstitial InterstitialNext = new AdSwitcherInterstitial(AdSwitcherConfigLoader.Instance, "interstitial_next");
  private static readonly AdSwitcherInterstitial InterstitialTop = new AdSwitcherInterstitial(AdSwitcherConfigLoader.Instance, "interstitial_top");
  private static readonly AdSwitcherBannerView RectangleClear = new AdSwitcherBannerView(AdSwitcherConfigLoader.Instance, "rectangle_clear", BannerAdSize.Size_300x250, BannerAdAlign.TopCenter, BannerAdMargin.Zero);
  private static readonly AdSwitcherBannerView Banner = new AdSwitcherBannerView(AdSwitcherConfigLoader.Instance, "banner", BannerAdSize.Size_320x50, BannerAdAlign.BottomCenter, BannerAdMargin.Zero);

  private const bool IsDebugMode = false;

  /// <summary>
  /// Defaults to true; setting it to false makes ShowInterstitialTop do nothing.
  /// </summary>
  public static bool EnableInterstitial { get; set; } = true;

  /// <summary>
  /// Defaults to false, so AdManager shows no interstitial on resume until this is set.
  /// </summary>
  public static bool EnableResumeInterstitial { get; set; }

  public static bool HasRemoveAdsItem { get; set; }

  /// <summary>
  /// アドスイッチャーを初期化する。
  /// </summary>
  /// <param name="configUrl">設定ファイルのURL</param>
  public static void Initialize(string configUrl)
  {
    AdSwitcherConfigLoader.Instance.StartLoad(configUrl);
    InitRectangle();
  }

  private static void InitRectangle()
  {
    var screenSize = RectangleClear.GetScreenSize();
    var rectangleSize = RectangleClear.GetSize();
    // Example: a screen height of 1920 and a rectangle height of 250 give (1920 - 250) * 0.46 =
    // 768.2 as the top margin.
    var posTop = (screenSize.y - rectangleSize.y) * 0.46f;  // 完全に上下位置真ん中と決めると鬼通知のUIがめたかわになるので微妙にずらした
    RectangleClear.SetPosition(BannerAdAlign.TopCenter, new BannerAdMargin {Top = posTop});
  }

  /// <summary>
  /// 矩形を表示する。
  /// </summary>
  public static void ShowRectangle(int logLevelNumber, int logStageNumber)
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    // The handler is set anew on every call, so a click logs the level and stage passed most
    // recently.
    RectangleClear.SetAdClickedHandler(adConfig =>
    {
      GAWrapper.LogAdRevenue(GAWrapper.AdSpace.Rectangle, adConfig.AdName, logLevelNumber, logStageNumber);
    });
    RectangleClear.Show();
  }

  /// <summary>
  /// 矩形を非表示する。
  /// </summary>
  public static void HideRectangle()
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    try
    {
      // A failure while hiding is logged by its stack trace and swallowed, so callers never see
      // it.
      RectangleClear.Hide();
    }
    catch (Exception e)
    {
      GAWrapper.LogException(e.StackTrace, false);
    }
  }

  /// <summary>
  /// 矩形をロードする。
  /// </summary>
  public static void LoadRectangle()
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    RectangleClear.Load(false);
  }

  /// <summary>
  /// バナーを表示してロードする。
  /// </summary>
  public static void ShowAndLoadBanner()
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    // The banner loads only when the device language is Japanese.
    if (Application.systemLanguage != SystemLanguage.Japanese)
    {
      return;
    }

    // Banner clicks have no level or stage, so -1 is logged for both.
    Banner.SetAdClickedHandler(adConfig => { GAWrapper.LogAdRevenue(GAWrapper.AdSpace.Banner, adConfig.AdName, -1, -1); });
    Banner.Load(true);
  }

  /// <summary>
  /// トップインタースティシャル表示
  /// </summary>
  public static void ShowInterstitialTop()
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    if (!EnableInterstitial)
    {
      return;
    }

    InterstitialTop.Show();
  }

  /// <summary>
  /// 次ゲームインタースティシャル表示
  /// </summary>
  public static void ShowInterstitialNext(Action<AdConfig, bool, bool> onClose, int logLevelNumber, int logStageNumber)
  {
    if (HasRemoveAdsItem)
    {
      return;
    }

    if (onClose != null)
    {
      // A null onClose leaves any handler set by an earlier call in place.
      InterstitialNext.SetAdClosedHandler(onClose);
    }

    // The click handler is replaced on each call so revenue is tagged with this call's level and
    // stage.
    InterstitialNext.SetAdClickedHandler(adConfig =>
    {
      GAWrapper.LogAdRevenue(GAWrapper.AdSpace.InterstitialNext, adConfig.AdName, logLevelNumber, logStageNumber);
    });

    InterstitialNext.Show();
  }

  /// <summary>
  /// バナーを消す
  /// </summary>
  public static void HideBanner()
  {
    Banner.Hide();
  }
}
