/*
 * Exercises the scene's services end to end: which ad config is fetched and which ads show, the
 * daily bonus clock synced from an HTTP Date header, install tracking, and analytics events. Each
 * test sets up state through ABTest assignment, saved prefs, culture or environment variables. It
 * then drives the game with Play, Restart and Host.Pause/Run and checks the log lines collected by
 * the GameTest base. Time-dependent tests point a mapped host at a LocalServer that answers with a
 * chosen Date header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GeneralAds.Common;
using Main.Game;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads, the daily bonus clock, tracking and analytics, as the scene starts and resumes them.
/// </summary>
public class ServiceTests : GameTest
{
    /// <summary>
    /// Tests append a folder such as "default_v1.6/adswitcher.json" to this prefix, so each
    /// assertion pins which config variant was requested.
    /// </summary>
    const string ConfigUrl = "ad config https://s3-ap-northeast-1.amazonaws.com/belravio/adswitcher/com.taldanor.oneline/android/";
    /// <summary>
    /// Saved last bonus checkout, stored as Unix seconds in a double through PlayerPrefHelper.
    /// </summary>
    const string LastBonusTimeKey = "1line.dailybonus.lastDailyBonusTime";
    /// <summary>
    /// A fixed server clock makes the bonus arithmetic exact; it is sent in "R" (RFC 1123) format,
    /// which carries whole seconds only.
    /// </summary>
    static readonly DateTime ServerNow = new DateTime(2026, 12, 14, 12, 0, 0, DateTimeKind.Utc);

    public override void Dispose()
    {
        // Restores the culture, since several tests switch to ja-JP to reach the Japanese ad path.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Environment.SetEnvironmentVariable("ADSWITCHER_AD_NAME", null);
        base.Dispose();
    }

    LocalServer TimeServer(Func<string> dateHeader)
    {
        // Every request path gets 200 OK with whatever header the delegate returns at that moment,
        // so a test can change the answer between retries.
        var server = new LocalServer(path => LocalServer.Response("200 OK", dateHeader()));
        // Routes the time.example host to this local server for the game's time request.
        Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "time.example=" + server.Address);
        return server;
    }

    [Fact]
    public void AdsStartWithTheABTestConfigAJapaneseBannerAndTheResumeInterstitial()
    {
        // The ja-JP culture, the AdGeneration ad name and group "a" together give the default_v1.6
        // config, a banner and the pattern_a cd2 dimension.
        CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
        Environment.SetEnvironmentVariable("ADSWITCHER_AD_NAME", "AdGeneration");
        ABTest.Assign(ABTestConfig.ABTestName, "default", "a", ABTest.ABTestState.Active);
        Play();
        Assert.True(Logged(ConfigUrl + "default_v1.6/adswitcher.json"));
        Assert.True(Logged("ad show banner"));
        Assert.True(Logged("action=play_stage label=lv_01_stage_001 cd2=appversion_1.0.0_pattern_a"));
        // A tap on the shown ad is reported under bnr_bottom with the network name in lower case.
        AdSwitcherAd.TapShownAd();
        Assert.True(Logged("GA event category=bnr_bottom action=adgeneration"));

        AdSwitcher.EnableResumeInterstitial = true;
        // The interstitial must not appear on pause, only after the app resumes.
        Host.Pause(true);
        Assert.False(Logged("ad show interstitial_top"));
        Host.Pause(false);
        Assert.True(Logged("ad show interstitial_top"));
    }

    [Fact]
    public void AdFreeUsersSkipTheABTestAndEveryAd()
    {
        // An owned complete pack makes the user ad-free: no ad loads and no cd2 dimension, even
        // with group "a" assigned.
        ItemPersistanceInfo.Instance.HasCompletePackItem = true;
        ABTest.Assign(ABTestConfig.ABTestName, "default", "a", ABTest.ABTestState.Active);
        CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
        Play();
        Assert.True(AdSwitcher.HasRemoveAdsItem);
        // The Replace yields a prefix ending in "android/default_v1.3", matched as a substring of
        // the logged request.
        Assert.True(Logged(ConfigUrl.Replace("android/", "android/default_v1.3")));
        Assert.False(Logged("ad load"));
        Assert.False(Logged("cd2="));
    }

    [Theory]
    [InlineData("zzz", ABTest.ABTestState.Active)]
    [InlineData("default", ABTest.ABTestState.Error)]
    public void AnUnknownOrDefaultABTestValueKeepsTheDefaultConfigQuietly(string userValue, ABTest.ABTestState state)
    {
        // Both an unknown value while active and "default" in the error state fall back to
        // overseas_v1.3 without the apology message.
        ABTest.Assign(ABTestConfig.ABTestName, "default", userValue, state);
        Play();
        Assert.True(Logged(ConfigUrl + "overseas_v1.3/adswitcher.json"));
        Assert.False(Shows("Sorry for the trouble."));
    }

    [Fact]
    public void AnABTestErrorIsNotifiedOnceWithAHintReward()
    {
        // A real group ("b") in the error state triggers the apology and the overseas config.
        ABTest.Assign(ABTestConfig.ABTestName, "default", "b", ABTest.ABTestState.Error);
        Play();
        Assert.True(Shows("Sorry for the trouble. You get 3 hints."));
        Assert.True(Logged(ConfigUrl + "overseas_v1.3/adswitcher.json"));
        Restart();
        Play();
        Assert.False(Shows("Sorry for the trouble."));
        // After a restart and a second play, the count is still 13, so the 3-hint reward was
        // granted only once.
        Assert.Equal(13, ItemPersistanceInfo.Instance.HintItemCount);
    }

    [Fact]
    public void DailyBonusWaitsFromTheServerTimeCountsDownAndChecksOut()
    {
        using (TimeServer(() => "Date: " + ServerNow.ToString("R")))
        {
            // The last checkout is 2 seconds short of a full day before server time, so the bonus
            // starts in Wait.
            PlayerPrefHelper.SetDouble(LastBonusTimeKey, ServerNow.ToUnixTimeSec() - 86400 + 2);
            Play();
            var bonus = DailyBonusManager.Instance;
            Assert.Equal(DailyBonusManager.State.Wait, bonus.CurrentState);
            Host.Run(1.1f);
            Assert.Equal(DailyBonusManager.State.EnableBonus, bonus.CurrentState);
            // Checkout restarts the full 86400-second wait and saves a time 2 to 2.2 seconds past
            // the served Date.
            bonus.CheckOutBonus();
            Assert.Equal(DailyBonusManager.State.Wait, bonus.CurrentState);
            Assert.Equal(86400, bonus.SecTimeUntilNextLoginBonus);
            Assert.InRange(PlayerPrefHelper.GetDouble(LastBonusTimeKey) - ServerNow.ToUnixTimeSec(), 2, 2.2);
        }
    }

    [Fact]
    public void DailyBonusSyncRetriesAfterABadDateHeader()
    {
        var answers = new Queue<string>(new[] { "Date: not a date", "Date: " + ServerNow.ToString("R") });
        // The first request gets the unparsable header; after that, the valid header is returned
        // on every retry via Peek.
        using (TimeServer(() => answers.Count > 1 ? answers.Dequeue() : answers.Peek()))
        {
            // A checkout 100 seconds before server time leaves about 86300 seconds to wait once a
            // sync succeeds.
            PlayerPrefHelper.SetDouble(LastBonusTimeKey, ServerNow.ToUnixTimeSec() - 100);
            Play();
            var bonus = DailyBonusManager.Instance;
            // Until a valid time arrives, the state stays None.
            Assert.Equal(DailyBonusManager.State.None, bonus.CurrentState);
            Host.Run(2.5f);
            Assert.Equal(DailyBonusManager.State.Wait, bonus.CurrentState);
            // The lower bound allows up to 1.5 seconds of play elapsed after the successful sync.
            Assert.InRange(bonus.SecTimeUntilNextLoginBonus.Value, 86300 - 1.5, 86300);
        }
    }

    [Fact]
    public void ACheckoutWithoutServerTimeIsSavedOnResume()
    {
        // No time server is mapped yet, but the bonus still reports EnableBonus and accepts a
        // checkout.
        Play();
        var bonus = DailyBonusManager.Instance;
        Assert.Equal(DailyBonusManager.State.EnableBonus, bonus.CurrentState);
        bonus.CheckOutBonus();
        Host.Pause(true);
        using (TimeServer(() => "Date: " + ServerNow.ToString("R")))
        {
            // The server becomes reachable only for the resume, which saves the pending checkout
            // at server time and clears the isSyncing flag.
            Host.Pause(false);
            Host.Run(0.1f);
        }
        Assert.False(PlayerPrefHelper.GetBool("1line.dailybonus.isSyncing"));
        Assert.InRange(PlayerPrefHelper.GetDouble(LastBonusTimeKey) - ServerNow.ToUnixTimeSec(), 0, 0.2);
        Assert.Equal(DailyBonusManager.State.Wait, bonus.CurrentState);
        Assert.InRange(bonus.SecTimeUntilNextLoginBonus.Value, 86400 - 0.2, 86400);
    }

    [Fact]
    public void TrackingSendsEachDayEventOnceAndTheConversionAsDimension1()
    {
        // Conversion data supplied here becomes the cd1 dimension and is persisted for later
        // sessions.
        Environment.SetEnvironmentVariable("APPSFLYER_CONVERSION", "{\"af_status\":\"Non-organic\"}");
        Play();
        Assert.True(Logged("AppsFlyer trackAppLaunch"));
        Assert.True(Logged("AppsFlyer event day0 v=1"));
        Assert.True(Logged("action=play_stage label=lv_01_stage_001 cd1=Non-organic"));
        Restart();
        Play();
        // The day0 event is not sent again after a restart.
        Assert.False(Logged("AppsFlyer event day0"));
        Assert.Equal("Non-organic", MetricsPersistanceInfo.Instance.ConversionValue());
    }

    [Fact]
    public void ResumeReportsYesterdaysClearsAndDropsOlderRecords()
    {
        var metrics = MetricsPersistanceInfo.Instance;
        // First boot three days ago; one clear record from three days ago and two from yesterday.
        metrics.SaveFirstBootTimeIfNotExist(DateTime.UtcNow.AddDays(-3));
        foreach (var daysAgo in new[] { 3, 1, 1 })
        {
            metrics.AddStageClearRecord(DateTime.UtcNow.AddDays(-daysAgo), 1, 1, 1);
        }
        metrics.Save();
        Play();
        Assert.True(Logged("AppsFlyer event day3 v=1"));
        Host.Pause(true);
        Host.Pause(false);
        // On resume, yesterday's two clears are reported and the older record is removed, leaving
        // two.
        Assert.True(Logged("action=yesterday_play_count value=2"));
        Assert.Equal(2, MetricsPersistanceInfo.Instance.StageClearRecords.Count);
    }

    [Fact]
    public void AnalyticsEventsCarryTheirCategoriesActionsAndLabels()
    {
        // A GoogleAnalyticsV4 component is created in the scene before any logging.
        new GameObject("GA").AddComponent<GoogleAnalyticsV4>();
        GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.clear_time, 2, 1, 5, 42);
        GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.all_clear, GAWrapper.DialogEventLabel.show);
        GAWrapper.LogShopEvent(GAWrapper.FakeProductIdHint1, GAWrapper.ShopLabel.success);
        GAWrapper.LogRecommendButton(GAWrapper.RecommendDialogAction.get_hint, GAWrapper.RecommendDialogLabel.tap);
        GAWrapper.LogRecommendAppButton("app1", GAWrapper.RecommendDialogLabel.show);
        GAWrapper.LogDailyBonusEvent();
        // LogState with None adds no line; only the Shop screen appears in the expected log.
        GAWrapper.LogState(SceneData.GameState.None);
        GAWrapper.LogState(SceneData.GameState.Shop);
        // Level 3, stage 7 becomes the label level03_stage007. The Banner call without stage
        // numbers is logged as an exception instead of an event.
        GAWrapper.LogAdRevenue(GAWrapper.AdSpace.HintAddVideo, "Maio", 3, 7);
        GAWrapper.LogAdRevenue(GAWrapper.AdSpace.Banner, "AdMob");
        // The whole log is compared, so line order and any extra line both fail the test.
        Assert.Equal(new[]
        {
            "GA event category=day_000_stage_version_01 action=clear_time label=lv_11_stage_005 value=42",
            "GA event category=review_dialog action=all_clear label=show",
            "GA event category=shop action=hint1 label=success",
            "GA event category=recommend_dialog action=get_hint label=tap",
            "GA event category=recommend_dialog action=app1 label=show",
            "GA event category=daily_bonus_dialog action=hint_get",
            "GA screen Shop",
            "GA event category=mov_addhint action=maio label=level03_stage007",
            "GA exception description=引数の組み合わせが不正 該当のログが存在しない Banner AdMob fatal=False",
        }, log);
    }
}
