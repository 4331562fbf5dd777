/*
 * A pressable point on the board. It holds its PointInfo and the LineControllers attached to it,
 * and plays a scale-in whose end is published once. It shows the hint route numbers gathered for
 * it in a label made in Awake. When pressed while no route is drawn and the stage is not cleared,
 * it becomes the game root's current point and plays the select sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Main.Common;
using Main.Data;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Main.Game
{
    [RequireComponent(typeof(Image))]
    public class PointController : MonoBehaviour, IPointerDownHandler
    {
        public PointInfo pointInfo;
        public List<LineController> lineControllers = new List<LineController>();

        /// <summary>
        /// An AsyncSubject delivers its last value only after completion, and it still hands that
        /// value to subscribers who arrive later, so late listeners also learn that the scale-in
        /// ended.
        /// </summary>
        private readonly AsyncSubject<Unit> animationComplete = new AsyncSubject<Unit>();
        private readonly List<int> hintRouteNumbers = new List<int>();
        private Text routeNumberText;

        private void Awake()
        {
            routeNumberText = View.Label(transform, "RouteNumber", "", 0, 0);
        }

        public void ScaleInAnimation(float duration, Ease ease)
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(1, duration).SetEase(ease).OnComplete(() =>
            {
                animationComplete.OnNext(Unit.Default);
                // The subject completes right after its one value, so a second ScaleInAnimation
                // would notify nobody again.
                animationComplete.OnCompleted();
            });
        }

        public IObservable<Unit> OnAnimationCompleteAsObservable()
        {
            return animationComplete;
        }

        /// <summary>
        /// このポイントから other へ引ける線
        /// </summary>
        public LineController GetLineController(Vector2 other)
        {
            var line = pointInfo.GetLine(other);
            // Looks up the LineInfo toward other first, then the controller whose lineInfo equals
            // it by ==; if none matches, the result is null.
            return lineControllers.FirstOrDefault(lineController => lineController.lineInfo == line);
        }

        public void AddHintRouteNumber(int number)
        {
            hintRouteNumbers.Add(number);
        }

        public void ShowRouteNumber()
        {
            // Numbers are joined in the order they were added: 2 then 5 shows "2,5", and an empty
            // list blanks the label.
            routeNumberText.text = string.Join(",", hintRouteNumbers);
        }

        /// <summary>
        /// The first point of a route is the one pressed while no route is drawn.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            var gameRootController = SceneData.GameRootController;
            // Once a route has any step, or the stage is cleared, presses are ignored, so the
            // start point cannot change mid-route.
            if (gameRootController.playerRoute.Count > 0 || gameRootController.ClearFlag)
            {
                return;
            }
            gameRootController.nowPointController = this;
            SoundManager.Instance.PlaySE(SoundManager.SEType.Select);
        }
    }
}
