/*
 * An image effect that grows and fades. Play can sound the hint effect, then scales to size while
 * fading alpha to zero over the same duration. When the fade ends, it notifies subscribers once
 * and destroys its object.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    /// <summary>
    /// The point effect: grows and fades out, then destroys itself.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class PointEffect : MonoBehaviour
    {
        private readonly AsyncSubject<Unit> animationComplete = new AsyncSubject<Unit>();

        public Color Color
        {
            get { return GetComponent<Image>().color; }
            set { GetComponent<Image>().color = value; }
        }

        public void Play(float size, float duration, bool withHintSE)
        {
            if (withHintSE)
            {
                SoundManager.Instance.PlaySE(SoundManager.SEType.Hint);
            }
            var image = GetComponent<Image>();
            // With raycasts off, the effect does not catch pointer events while it plays.
            image.raycastTarget = false;
            transform.DOScale(size, duration);
            // Only the fade carries the completion, which is correct only because both tweens
            // share the same duration.
            image.DOFade(0, duration).OnComplete(() =>
            {
                animationComplete.OnNext(Unit.Default);
                animationComplete.OnCompleted();
                Destroy(gameObject);
            });
        }

        public IObservable<Unit> OnAnimationComplteAsObservable()
        {
            return animationComplete;
        }
    }
}
