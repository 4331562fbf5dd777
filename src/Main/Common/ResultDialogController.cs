/*
 * Runs the result dialog: Show scales the panel up from 80 percent, calls back when that animation
 * ends, and wires Next to close the dialog and move on to the next stage.
 */
using System;
using DG.Tweening;
using Main.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Common
{
    /// <summary>
    /// The result dialog, shown after a clear; "Next" plays the next stage.
    /// </summary>
    public class ResultDialogController : MonoBehaviour
    {
        public enum Type
        {
            Ad,
            NoAd,
        }

        private Button nextButton;

        public Type DialogType { get; private set; }

        private void Awake()
        {
            View.Label(transform, "Title", "Clear!", 0, 500);
            nextButton = View.Button(transform, "Next", 0, -600);
        }

        public void Show(Type type, Action onShowAnimationComplete, Action onClose, bool availableAds)
        {
            DialogType = type;
            // 矩形広告の枠
            if (type == Type.Ad && availableAds)
            {
                // The frame ignores raycasts, so it never blocks the Next button.
                View.Add<Image>(transform, "RectangleFrame", 0, 0, 300, 250).raycastTarget = false;
            }
            transform.localScale = new Vector3(0.8f, 0.8f, 1);
            transform.DOScale(1, 0.3f).OnComplete(() => onShowAnimationComplete());
            // On click, the rectangle ad is hidden, the dialog destroyed and onClose run, all
            // before SceneData moves on to the next stage.
            nextButton.onClick.AddListener(() =>
            {
                AdSwitcher.HideRectangle();
                Destroy(gameObject);
                onClose();
                SceneData.Instance.Next();
            });
        }

        public void Interactable(bool interactable)
        {
            nextButton.interactable = interactable;
        }
    }
}
