/*
 * Builds the stage header in Awake: a coloured background, a stage label, a hidden clear mark and
 * a pause button whose clicks are exposed as an observable. The setters only update those parts,
 * so they need Awake to have run first.
 */
using System;
using Main.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    /// <summary>
    /// The stage screen's header: the stage label, a clear mark and the pause button.
    /// </summary>
    public class GameHeader : MonoBehaviour
    {
        private Image background;
        private Text label;
        private Text clearMark;
        private Button pauseButton;

        public RectTransform Rect { get { return (RectTransform)transform; } }

        private void Awake()
        {
            // Full screen width and 200 high.
            Rect.sizeDelta = new Vector2(Constants.ScreenWidth, 200);
            background = gameObject.AddComponent<Image>();
            label = View.Label(transform, "Label", "", 0, 0);
            clearMark = View.Label(transform, "Clear", "CLEAR", 300, 0);
            clearMark.SetActive(false);
            pauseButton = View.Button(transform, "Pause", -500, 0);
        }

        public void Set(int area, int stage)
        {
            // Zero-based numbers are shown one-based: area 0, stage 4 gives "1-5".
            label.text = string.Format("{0}-{1}", area + 1, stage + 1);
        }

        public void SetBgColor(Color color)
        {
            background.color = color;
        }

        public void SetClear(bool clear)
        {
            clearMark.SetActive(clear);
        }

        public IObservable<Unit> OnPauseClickAsObservable()
        {
            return pauseButton.OnClickAsObservable();
        }
    }
}
