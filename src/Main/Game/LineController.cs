/*
 * Shows one puzzle line and how far it has been traced. Each pass is a child stroke image whose
 * fill shows progress, and drawLineCount both counts finished passes and indexes the stroke in
 * progress. DrawLine fills strokes[drawLineCount], EraseLine steps back and clears one stroke, and
 * EraseLineBoth clears them all. A Twice line allows two passes; the others allow one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Main.Common;
using Main.Data;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    [RequireComponent(typeof(Image))]
    public class LineController : MonoBehaviour
    {
        public LineInfo lineInfo;

        // 引き終えた回数
        public int drawLineCount;

        /// <summary>
        /// An AsyncSubject keeps its last value after completion, so a subscriber that arrives
        /// after the fade has ended still gets it.
        /// </summary>
        private readonly AsyncSubject<Unit> animationComplete = new AsyncSubject<Unit>();
        private readonly List<Image> strokes = new List<Image>();

        int MaxDrawCount { get { return lineInfo.type == LineInfo.Type.Twice ? 2 : 1; } }

        private void Awake()
        {
            GetComponent<Image>().raycastTarget = false;
            // Two strokes are always made, since a Twice line needs one for each pass.
            for (int i = 1; i <= 2; i++)
            {
                var stroke = View.Add<Image>(transform, "Stroke" + i, 0, 0, 0, 0);
                stroke.raycastTarget = false;
                stroke.fillAmount = 0;
                strokes.Add(stroke);
            }
        }

        /// <summary>
        /// Strokes are left (Twice 2, others 1), and a OneWay line is drawn from its begin point only.
        /// </summary>
        public bool CanDraw(PointInfo from)
        {
            // A OneWay line from (0, 0) to (100, 0) can be started only from (0, 0).
            if (lineInfo.type == LineInfo.Type.OneWay && from.position != lineInfo.beginPosition)
            {
                return false;
            }
            return drawLineCount < MaxDrawCount;
        }

        /// <summary>
        /// The stroke in progress, filled to ratio from begin (from end when reverse); finished strokes stay.
        /// </summary>
        public void DrawLine(float ratio, bool reverse = false)
        {
            // drawLineCount must be 0 or 1 here, the indexes of the two strokes.
            var stroke = strokes[drawLineCount];
            var rect = (RectTransform)transform;
            stroke.rectTransform.sizeDelta = rect.sizeDelta;
            stroke.transform.localScale = new Vector3(reverse ? -1 : 1, 1, 1);
            stroke.fillAmount = ratio;
        }

        public void EraseLine()
        {
            // drawLineCount must be above 0 before this call.
            drawLineCount--;
            strokes[drawLineCount].fillAmount = 0;
        }

        public void EraseLineBoth()
        {
            drawLineCount = 0;
            strokes.ForEach(stroke => stroke.fillAmount = 0);
        }

        public void FadeInAnimation(float duration, Ease ease)
        {
            var image = GetComponent<Image>();
            var color = image.color;
            color.a = 0;
            image.color = color;
            image.DOFade(1, duration).SetEase(ease).OnComplete(() =>
            {
                animationComplete.OnNext(Unit.Default);
                animationComplete.OnCompleted();
            });
        }

        public IObservable<Unit> OnAnimationCompleteAsObservable()
        {
            return animationComplete;
        }
    }
}
