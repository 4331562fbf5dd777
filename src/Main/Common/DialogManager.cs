/*
 * Creates each dialog as a new full-screen panel under its own transform, so a later dialog draws
 * over earlier ones and the dimming panel blocks touches to whatever lies beneath. Simple notices
 * go through one message dialog whose OK button destroys it and then calls the optional close
 * action. Result and clear dialogs get their own controllers, which are returned so that callers
 * can subscribe to them or adjust them.
 */
using System;
using System.Collections.Generic;
using Main.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Common
{
    /// <summary>
    /// Shows the dialogs: they are made under this object, the later on top.
    /// </summary>
    public class DialogManager : MonoBehaviour
    {
        /// <summary>
        /// Every TutorialType value has an entry here, so the lookup in ShowTutorialDialog always
        /// succeeds.
        /// </summary>
        private static readonly Dictionary<TutorialType, string> TutorialMessages = new Dictionary<TutorialType, string>
        {
            {TutorialType.Normal, "Trace every line in one stroke."},
            {TutorialType.MultiLine, "A twice line must be traced two times."},
            {TutorialType.OneWay, "A one-way line can be traced in its direction only."},
        };

        public void ShowABTestErrorDialog()
        {
            ShowMessageDialog(string.Format("Sorry for the trouble. You get {0} hints.", ABTestConfig.HintCount), null);
        }

        public void ShowUpdateThanksDialog()
        {
            ShowMessageDialog(string.Format("Thank you for updating! You get {0} hints.", ItemPersistanceInfo.UpdateBonusHintCount), null);
        }

        public void ShowTutorialDialog(TutorialType type, Action onClose)
        {
            ShowMessageDialog(TutorialMessages[type], onClose);
        }

        public ResultDialogController ShowResultDialog(ResultDialogController.Type type, Action onShowAnimationComplete, Action onClose, bool availableAds = true)
        {
            // The panel is active, so AddComponent runs the controller's Awake at once and Show
            // finds its button already built.
            var dialog = View.Panel(transform, "ResultDialog").gameObject.AddComponent<ResultDialogController>();
            dialog.Show(type, onShowAnimationComplete, onClose, availableAds);
            return dialog;
        }

        public ClearDialogController ShowClearDialog(ClearDialogController.ClearDialogType type, int world, int area)
        {
            var dialog = View.Panel(transform, "ClearDialog").gameObject.AddComponent<ClearDialogController>();
            dialog.Show(type, world, area);
            return dialog;
        }

        public void ShowMovieNotFoundDialog(Action onClose)
        {
            ShowMessageDialog("No video is available now.", onClose);
        }

        public void ShowHintGetDialog(int count, Action onClose)
        {
            ShowMessageDialog(string.Format("You got a hint! Hints: {0}", count), onClose);
        }

        public void ShowPauseDialog(long pastTimeSec)
        {
            // Seconds become minutes and seconds with two digits each: 125 gives "Pause 02:05".
            ShowMessageDialog(string.Format("Pause {0:00}:{1:00}", pastTimeSec / 60, pastTimeSec % 60), null);
        }

        /// <summary>
        /// The plain dialogs share this one: a message and an "OK" button that closes it.
        /// </summary>
        void ShowMessageDialog(string message, Action onClose)
        {
            var dialog = View.Panel(transform, "MessageDialog");
            View.Label(dialog.transform, "Message", message, 0, 100);
            View.Button(dialog.transform, "OK", 0, -150).onClick.AddListener(() =>
            {
                // Destroy takes effect at the end of the frame; the close action, which may be
                // null, runs after the destroy is requested.
                Destroy(dialog.gameObject);
                if (onClose != null)
                {
                    onClose();
                }
            });
        }
    }
}
