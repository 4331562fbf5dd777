/*
 * Records a stage clear and picks the dialog to show after it. If the stage was already cleared,
 * it returns None without saving. Otherwise it adds the stage and saves, and then the area's clear
 * count, whether a review is still wanted and whether ads are shown decide the dialog.
 */
using System.Linq;
using Main.Common;

namespace Main.Game
{
    public static class StageFinishCommand
    {
        // エリア2開放チャンス (15面)
        public const int IncentiveChanceClearCount = 15;

        /// <summary>
        /// Marks the stage cleared and saves, then picks the clear dialog from the clears in this area.
        /// The first rule that matches wins.
        /// </summary>
        public static ClearDialogController.ClearDialogType Execute(int world, int area, int stage)
        {
            var stageClearInfo = StageClearPersistanceInfo.Instance;
            if (stageClearInfo.IsClearStage(world, area, stage))
            {
                return ClearDialogController.ClearDialogType.None;
            }
            stageClearInfo.AddClearStage(world, area, stage);
            stageClearInfo.Save();

            // The count is taken after the add, so it includes the stage just cleared; the first
            // clear in an area gives 1.
            var clearCount = stageClearInfo.ClearCountOfLevel(world, area);
            var reviewRequest = !ApplicationPersistanceInfo.Instance.StoreReviewDone;
            var itemInfo = ItemPersistanceInfo.Instance;
            // Ads count as shown unless the player owns either the remove-ads item or the
            // complete-pack item.
            var hasAds = !(itemInfo.HasRemoveAdsItem || itemInfo.HasCompletePackItem);

            // A full area clear is checked first, so it wins even when the same count also matches
            // a later threshold.
            if (clearCount == Constants.MaxStageNumber)
            {
                return reviewRequest ? ClearDialogController.ClearDialogType.ReviewRequestWithCompleteLevel : ClearDialogController.ClearDialogType.CompleteLevel;
            }
            if (clearCount == Constants.OpenAreaClearCount)
            {
                return reviewRequest ? ClearDialogController.ClearDialogType.ReviewRequestWithUnlockNextLevel : ClearDialogController.ClearDialogType.UnlockNextLevel;
            }
            // clearCount - 1 is the zero-based index of the latest clear, so a CheckPointStage
            // entry of 4 matches the fifth clear.
            if (Constants.CheckPointStage.Contains(clearCount - 1))
            {
                return reviewRequest ? ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd : ClearDialogController.ClearDialogType.HintPointAdd;
            }
            // This applies only in world 0, area 0, and only while a store review is still wanted.
            if (reviewRequest && world == 0 && area == 0 && clearCount == IncentiveChanceClearCount)
            {
                return ClearDialogController.ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2;
            }
            if (reviewRequest && clearCount == Constants.OpenHintCount)
            {
                return ClearDialogController.ClearDialogType.ReviewRequest;
            }
            if (hasAds && Constants.HintStage.Contains(clearCount - 1))
            {
                return ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance;
            }
            return ClearDialogController.ClearDialogType.None;
        }
    }
}
