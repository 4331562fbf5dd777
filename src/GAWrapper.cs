/*
 * Sends Google Analytics events, screen views and exceptions for ads, stages, dialogs, the daily
 * bonus, the shop and recommendations. Every event method builds an EventHitBuilder and passes it
 * to LogEvent. LogEvent adds the install conversion value and, during an active A/B test for users
 * without the remove-ads item, the test pattern as custom dimensions before sending. Most
 * category, action and label strings are enum member names taken through ToString, so renaming a
 * member changes the value that is logged. The analytics instance is looked up lazily on first
 * use.
 */
using System.Collections.Generic;
using System.Linq;
using Main.Game;
using OneLine;
using UnityEngine;

public static class GAWrapper
{
    /// <summary>
    /// One row of the ad logging table: the ad space and network name to match, and the category
    /// and action to send for them.
    /// </summary>
    private class AdRevenueParam
    {
        public AdSpace AdSpace;
        public AdConfigName AdConfigName;
        public AdCategory GACategory;
        public AdAction GAAction;
    }

    /// <summary>
    /// 広告表示
    /// </summary>
    private static readonly List<AdRevenueParam> revenueParamList = new List<AdRevenueParam>
    {
        new AdRevenueParam
        {
            // Lookup table for LogAdRevenue, where only the first matching row is used. A pair
            // that is not listed here, such as a banner from AdMob, cannot be logged.
            AdSpace = AdSpace.HintAddVideo,
            AdConfigName = AdConfigName.Maio,
            GACategory = AdCategory.mov_addhint,
            GAAction = AdAction.maio
        },
        new AdRevenueParam
        {
            AdSpace = AdSpace.HintAddVideo,
            AdConfigName = AdConfigName.AdMob,
            GACategory = AdCategory.mov_addhint,
            GAAction = AdAction.admob
        },
        new AdRevenueParam
        {
            AdSpace = AdSpace.Rectangle,
            AdConfigName = AdConfigName.AdGeneration,
            GACategory = AdCategory.rtg_clear,
            GAAction = AdAction.adgeneration
        },
        new AdRevenueParam
        {
            AdSpace = AdSpace.Rectangle,
            AdConfigName = AdConfigName.AdMob,
            GACategory = AdCategory.rtg_clear,
            GAAction = AdAction.admob
        },
        new AdRevenueParam
        {
            AdSpace = AdSpace.InterstitialNext,
            AdConfigName = AdConfigName.AdMob,
            GACategory = AdCategory.ins_nextbutton,
            GAAction = AdAction.admob
        },
        new AdRevenueParam
        {
            AdSpace = AdSpace.Banner,
            AdConfigName = AdConfigName.AdGeneration,
            GACategory = AdCategory.bnr_bottom,
            GAAction = AdAction.adgeneration
        }
    };

    /// <summary>
    /// 広告ログ発行
    /// </summary>
    public static void LogAdRevenue(
        AdSpace adSpace,
        string adConfigName,
        int level = -1,
        int stage = -1)
    {
        // The network string is compared with the AdConfigName member name using an exact,
        // case-sensitive match, so callers must pass "Maio", "AdMob" or "AdGeneration".
        var param = revenueParamList.FirstOrDefault(element => element.AdSpace == adSpace && element.AdConfigName.ToString() == adConfigName);
        // An unknown pair sends a non-fatal exception hit carrying both values instead of an
        // event.
        if (param == null)
        {
            string exceptionMessage = string.Format("引数の組み合わせが不正 該当のログが存在しない {0} {1}", adSpace, adConfigName);
            LogException(exceptionMessage);
            return;
        }

        var builder = new EventHitBuilder()
            .SetEventCategory(param.GACategory.ToString())
            .SetEventAction(param.GAAction.ToString());
        // A label is added only when both level and stage are given; for example, level 3 and
        // stage 12 give "level03_stage012". If only one is passed, there is no label.
        if (level != -1 && stage != -1)
        {
            builder.SetEventLabel(string.Format(LabelFormatLogRevenue, level, stage));
        }
        LogEvent(builder);
    }

    private static GoogleAnalyticsV4 googleAnalyticsV4;

    static private GoogleAnalyticsV4 GA
    {
        get
        {
            // Keeps the cached instance once it is set and reads GoogleAnalyticsV4.instance again
            // on each access while the cache is still null.
            googleAnalyticsV4 = googleAnalyticsV4 != null ? googleAnalyticsV4 : GoogleAnalyticsV4.instance;
            return googleAnalyticsV4;
        }
    }

    private static readonly string LabelFormatLogRevenue = "level{0:D2}_stage{1:D3}";

    #region Logger

    /// <summary>
    /// Read again on each use, so a conversion value that is stored later is attached to the events
    /// that follow.
    /// </summary>
    private static string AppsFlyerConversion
    {
        get
        {
            return MetricsPersistanceInfo.Instance.ConversionValue();
        }
    }

    /// <summary>
    /// Custom dimension index that carries the conversion value; index 2 below carries the A/B
    /// pattern.
    /// </summary>
    private static readonly int CustomFieldAppsFlyer = 1;

    private static readonly int CustomFieldABTest = 2;

    private static void LogEvent(EventHitBuilder builder)
    {
        // The conversion dimension is skipped when no value is stored.
        if(!string.IsNullOrEmpty(AppsFlyerConversion))
        {
            builder.SetCustomDimension(CustomFieldAppsFlyer, AppsFlyerConversion);
        }
        var abTestState = ABTest.GetTestState (ABTestConfig.ABTestName);
        // The pattern dimension is set only when the user lacks the remove-ads item, the test is
        // active and the user's property is found in ABTestValueMap; any other case adds nothing.
        if (!AdSwitcher.HasRemoveAdsItem && abTestState == ABTest.ABTestState.Active) {
            string testValue;
            var abTestUserStringProperty = ABTest.GetUserStringProperty (ABTestConfig.ABTestName);
            if (ABTestValueMap.TryGetValue (abTestUserStringProperty, out testValue)) {
                builder.SetCustomDimension (
                    CustomFieldABTest,
                    testValue);
            }
        }
        GA.LogEvent(builder);
    }

    /// <summary>
    /// 例外ログを発行
    /// </summary>
    public static void LogException(
        string exceptionDescription,
        bool isFatal = false
        )
    {
        // Exception hits bypass LogEvent, so they carry no custom dimensions; isFatal is false
        // unless the caller sets it.
        GA.LogException(new ExceptionHitBuilder()
            .SetExceptionDescription(exceptionDescription)
            .SetFatal(isFatal)
        );
    }
    #endregion

    #region Screen

    /// <summary>
    /// Maps game states to screen names. GameClear has no state here, so it is sent only by calling
    /// LogScreen directly.
    /// </summary>
    private static readonly Dictionary<SceneData.GameState, ScreenName> ScreenNameMap = new Dictionary<SceneData.GameState, ScreenName>
    {
        {SceneData.GameState.None, ScreenName.None},
        {SceneData.GameState.Home, ScreenName.Top},
        {SceneData.GameState.Recommend, ScreenName.Recommend},
        {SceneData.GameState.LevelSelect, ScreenName.LevelSelect},
        {SceneData.GameState.StageSelect, ScreenName.StageSelect},
        {SceneData.GameState.Game, ScreenName.Game},
        {SceneData.GameState.Shop, ScreenName.Shop},
        {SceneData.GameState.Result, ScreenName.Result},
    };

    public enum ScreenName
    {
        None,
        Top,              // タイトル画面
        Recommend,        // おすすめ画面
        LevelSelect,      // エリア選択
        StageSelect,      // ステージ選択
        Game,             // ステージ画面
        GameClear,        // ゲームクリア
        Shop,             // ショップ
        Result,           // エンディング画面
    };

    public static void LogState(SceneData.GameState gameState)
    {
        // None returns without logging; any other state is logged only when the map has an entry
        // for it.
        if (gameState == SceneData.GameState.None) return;

        ScreenName screenName;
        if (ScreenNameMap.TryGetValue(gameState, out screenName))
        {
            LogScreen(screenName);
        }
    }

    /// <summary>
    /// 画面ログを発行
    /// </summary>
    public static void LogScreen(ScreenName screenName)
    {
        // The enum member name is the name sent, so ScreenName.LevelSelect sends "LevelSelect".
        GA.LogScreen(screenName.ToString());
    }

    #endregion

    #region GameAction

    private static readonly int StageDataVersion = 1;

    /// <summary>
    /// Example: a day count of 4 with version 1 gives "day_004_stage_version_01"; D3 pads the count
    /// to three digits, and larger counts are printed in full.
    /// </summary>
    private static readonly string StageCategoryFormatStageDataVersion = "day_{0:D3}_stage_version_{1:D2}";
    private static readonly string StageEventLabelFormatModeAndStage = "lv_{0:D2}_stage_{1:D3}";

    /// <summary>
    /// Computed on each call from the current UTC time, so events sent on different UTC days fall
    /// under different categories.
    /// </summary>
    private static string StageEventCategory()
    {
        var metricsPersistanceInfo = MetricsPersistanceInfo.Instance;

        // 初インストールから00:00(UTC)が跨がれるごとに加算される
        var dayCountFromFirstBoot = metricsPersistanceInfo.GetDayCountFromFirstBoot(System.DateTime.UtcNow);

        return string.Format(
            StageCategoryFormatStageDataVersion,
            dayCountFromFirstBoot,
            StageDataVersion);
    }

    /// <summary>
    /// ステージに関するログを発行
    /// </summary>
    public static void LogStageEvent(
        StageClearEventAction action,
        int world,
        int level,
        int stage)
    {
        // Both overloads share the same category and label; this one sends no event value.
        var category = StageEventCategory();
        LogEvent(new EventHitBuilder()
            .SetEventCategory(category)
            .SetEventAction(action.ToString())
            .SetEventLabel(CreateStageEventLabel(world, level, stage))
        );
    }

    /// <summary>
    /// ステージに関するログを発行
    /// </summary>
    public static void LogStageEvent(
        StageClearEventAction action,
        int world,
        int level,
        int stage,
        long timeSec)
    {
        // Same as the overload above, but it also sends timeSec as the event value.
        var category = StageEventCategory();
        LogEvent(new EventHitBuilder()
            .SetEventCategory(category)
            .SetEventAction(action.ToString())
            .SetEventLabel(CreateStageEventLabel(world, level, stage))
            .SetEventValue(timeSec)
        );
    }

    /// <summary>
    /// ステージに関するイベントラベル生成
    /// </summary>
    private static string CreateStageEventLabel(int world, int level, int stage)
    {
        // Levels in world 2 are shifted past world 1's range: with MaxLevelNumber at 10, world 2
        // level 3 stage 7 gives "lv_13_stage_007". Any other world keeps its level unchanged.
        if (world == 2)
        {
            level = level + Constants.MaxLevelNumber;
        }
        return string.Format(
            StageEventLabelFormatModeAndStage,
            level,
            stage);
    }

    /// <summary>
    /// 昨日遊んだ数
    /// </summary>
    public static void LogYesterdayPlayCount(int count)
    {
        // Sends the count as the event value with no label, under the same day-based category used
        // by stage events.
        var category = StageEventCategory();
        LogEvent(new EventHitBuilder()
            .SetEventCategory(category)
            .SetEventAction(StageClearEventAction.yesterday_play_count.ToString())
            .SetEventValue (count)
        );
    }

    /// <summary>
    /// Member names are sent as event actions, so renaming a member changes the action string that
    /// is logged.
    /// </summary>
    public enum StageClearEventAction
    {
        play_stage,
        clear_stage,
        clear_time,
        use_hint,
        exit_stage,
        exit_time,
        reset_stage,
        undo_stage,
        yesterday_play_count,
        today_first_play_stage,
        today_first_use_hint,
    };
    #endregion GameAction

    #region Dialog

    private static readonly string ReviewDialog = "review_dialog";

    /// <summary>
    /// ダイアログに関するログを発行
    /// </summary>
    public static void LogDialogEvent(
        DialogEventAction action,
        DialogEventLabel label)
    {
        // Every dialog action shares one category; the action names the dialog, and the label says
        // whether it was shown or tapped.
        LogEvent(new EventHitBuilder()
            .SetEventCategory(ReviewDialog)
            .SetEventAction(action.ToString())
            .SetEventLabel(label.ToString())
        );
    }

    public enum DialogEventAction
    {
        level2_unlock,  //エリア開放ダイアログ
        all_clear,      //全ステージクリアダイアログ
        next_level_open,    //次エリア開放意思表明ダイアログ
        level2_unlock_chance, // エリア開放しそうチャンスダイアログ(15面)
        request
    }

    public enum DialogEventLabel
    {
        show,   //表示
        tap     //レビューボタンタップ
    }
    #endregion Dialog

    #region DaillyBonus
    private static readonly string DailyBonusDialog = "daily_bonus_dialog";

    private static readonly string DailyBonusDialogAction = "hint_get";

    /// <summary>
    /// デイリーボーナスに関するログ発行
    /// </summary>
    public static void LogDailyBonusEvent()
    {
        // Sends a fixed category and a fixed action, with no label and no value.
        LogEvent(
            new EventHitBuilder()
                .SetEventCategory(DailyBonusDialog)
                .SetEventAction(DailyBonusDialogAction)
        );
    }


    #endregion DaillyBonus

    #region Shop

    private static readonly string ShopCategory = "shop";

    /// <summary>
    /// ショップボタン押下送信
    /// </summary>
    public static void LogShopEvent(string productId, ShopLabel label)
    {
        // The product id itself becomes the event action, so each product is logged under its own
        // action.
        LogEvent(
            new EventHitBuilder()
                .SetEventCategory(ShopCategory)
                .SetEventAction(productId)
                .SetEventLabel(label.ToString())
        );
    }

    /// <summary>
    /// ショップ課金ステータスレスポンス
    /// </summary>
    public enum ShopLabel
    {
        tap,
        success,
        failure,
    };

    #endregion

    #region Recommend

    private static readonly string RecommendDialogCategory = "recommend_dialog";

    /// <summary>
    /// おすすめ詳細ボタンを押下時ログ送信
    /// </summary>
    public static void LogRecommendButton(RecommendDialogAction action, RecommendDialogLabel label)
    {
        // Recommend buttons and app taps share one category; here the action is the hint choice.
        LogEvent(
            new EventHitBuilder()
                .SetEventCategory(RecommendDialogCategory)
                .SetEventAction(action.ToString())
                .SetEventLabel(label.ToString())
        );

    }

    /// <summary>
    /// おすすめアプリボタンを押下時ログ送信
    /// </summary>
    public static void LogRecommendAppButton(string id, RecommendDialogLabel label)
    {
        // The app id passed in becomes the action, so each recommended app is logged separately.
        LogEvent(
            new EventHitBuilder()
                .SetEventCategory(RecommendDialogCategory)
                .SetEventAction(id)
                .SetEventLabel(label.ToString())
        );

    }
    public enum RecommendDialogAction
    {
        no_hint,        //もらえるヒント 0ボタンタップ
        get_hint        //もらえるヒント 3個ボタンタップ
    }

    public enum RecommendDialogLabel
    {
        show,   //表示
        tap     //レビューボタンタップ
    }

    // やる気付加のためにFakeProcuctId
    public static string FakeProductIdHint1 = "hint1";

    #endregion

    #region ABTest

    /// <summary>
    /// Maps the user's A/B test property string to a pattern name that includes the bundle version,
    /// such as "appversion_&lt;version&gt;_pattern_a". The map is built once when the class
    /// initializes.
    /// </summary>
    private static readonly Dictionary<string, string> ABTestValueMap = new Dictionary<string, string>
        {
            {ABTestValue.A.Value, string.Format("appversion_{0}_pattern_a", Version.BundleVersion)},
            {ABTestValue.B.Value, string.Format("appversion_{0}_pattern_b", Version.BundleVersion)}
        };

    #endregion

    public enum EventLabel {
        None,
        On,
        Off
    };

    private enum AdAction
    {
        maio,
        admob,
        adgeneration
    }

    private enum AdCategory
    {
        mov_addhint,
        rtg_clear,
        ins_nextbutton,
        bnr_bottom
    }

    /// <summary>
    /// Together with AdConfigName, chooses the row of the ad logging table; AdConfigName member
    /// names are the strings that LogAdRevenue accepts.
    /// </summary>
    public enum AdSpace
    {
        HintAddVideo,
        Rectangle,
        InterstitialNext,
        Banner
    };

    public enum AdConfigName
    {
        Maio,
        AdMob,
        AdGeneration,
    }
}
