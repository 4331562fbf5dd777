/*
 * Controls the dialog shown after a stage clear. Show fills in a message chosen by the dialog type
 * and decides whether Cancel appears, and Review clicks are exposed as an observable that reports
 * the type being shown. DialogManager adds this component to a fresh panel and calls Show right
 * away, so Awake has already built the label and buttons by then. Hide destroys the whole panel.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Common
{
    /// <summary>
    /// The clear dialog (reward, review request, lucky chance); "Cancel" closes it.
    /// </summary>
    public class ClearDialogController : MonoBehaviour
    {
        public enum ClearDialogType
        {
            None,
            HintPointAdd,
            ReviewRequestWithHintPointAdd,
            ReviewRequestWithCompleteLevel,
            ReviewRequestWithUnlockNextLevel,
            ReviewRequestWithIncentiveChanceAtLevel2,
            ReviewRequest,
            CompleteLevel,
            UnlockNextLevel,
            HintPointByMovieAdsLuckyChance,
        }

        // {0} world, {1} level, {2} next level
        private static readonly Dictionary<ClearDialogType, string> Messages = new Dictionary<ClearDialogType, string>
        {
            {ClearDialogType.None, ""},
            {ClearDialogType.HintPointAdd, "Checkpoint! You got a hint."},
            {ClearDialogType.ReviewRequestWithHintPointAdd, "Checkpoint! You got a hint. Would you review the game?"},
            {ClearDialogType.ReviewRequestWithCompleteLevel, "Level {1} complete! Would you review the game?"},
            {ClearDialogType.ReviewRequestWithUnlockNextLevel, "Level {2} is open! Would you review the game?"},
            {ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2, "Level 2 opens soon! Would you review the game?"},
            {ClearDialogType.ReviewRequest, "Enjoying the game? Would you review it?"},
            {ClearDialogType.CompleteLevel, "Level {1} complete!"},
            {ClearDialogType.UnlockNextLevel, "Level {2} is open!"},
            {ClearDialogType.HintPointByMovieAdsLuckyChance, "Lucky chance! Watch a video to get a hint."},
        };

        // The types that offer "Cancel" beside "Review"
        private static readonly ClearDialogType[] CancelableTypes =
        {
            ClearDialogType.ReviewRequestWithHintPointAdd,
            ClearDialogType.ReviewRequestWithUnlockNextLevel,
            ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2,
            ClearDialogType.ReviewRequest,
            ClearDialogType.HintPointByMovieAdsLuckyChance,
        };

        /// <summary>
        /// Kept so that a Review click can report which dialog it came from.
        /// </summary>
        private ClearDialogType dialogType;
        private Text message;
        private Button reviewButton;
        private Button cancelButton;

        private void Awake()
        {
            message = View.Label(transform, "Message", "", 0, 200);
            reviewButton = View.Button(transform, "Review", 0, -100);
            cancelButton = View.Button(transform, "Cancel", 0, -300);
            cancelButton.onClick.AddListener(Hide);
        }

        public void Show(ClearDialogType type, int world, int area)
        {
            dialogType = type;
            // World and area are zero-based and shown one-based: world 0, area 1 gives {0} = 1,
            // {1} = 2 and {2} = 3, so "Level 2 complete!".
            message.text = string.Format(Messages[type], world + 1, area + 1, area + 2);
            // The button is shown or hidden again on each Show, by membership in CancelableTypes.
            cancelButton.SetActive(Array.IndexOf(CancelableTypes, type) >= 0);
        }

        public IObservable<ClearDialogType> OnReviewButtonClickAsObservable()
        {
            // The type is read at click time, not at subscription, so it follows the latest Show.
            return reviewButton.OnClickAsObservable().Select(_ => dialogType);
        }

        public IObservable<Unit> OnCanelButtonClickAsObservable()
        {
            return cancelButton.OnClickAsObservable();
        }

        public void Hide()
        {
            Destroy(gameObject);
        }
    }
}
