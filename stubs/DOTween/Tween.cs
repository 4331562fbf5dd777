// Stand-in for DOTween: tweens on engine time, stepped by the frame loop, with the shortcuts the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only three eases, while DOTween has many more; Evaluate treats any ease it
    /// does not list as OutQuad.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutCubic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate void TweenCallback();

    public class Tween
    {
        private readonly UnityEngine.Object target;
        private readonly float duration;
        private readonly Action<float> apply;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        private float elapsed;

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            Host.tickers.Add(Step);
        }

        // A tween dies with its target, without OnComplete.
        private bool Step()
        {
            if (!target)
            {
                return true;
            }
            elapsed += Time.deltaTime;
            var loop = duration > 0 ? (int)(elapsed / duration) : loops;
            if (loops >= 0 && loop >= loops)
            {
                apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                onComplete?.Invoke();
                return true;
            }
            var t = elapsed / duration - loop;
            apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t));
            return false;
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            var from = target.volume;
            return new Tween(target, duration, t => target.volume = from + (endValue - from) * t);
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var from = target.alpha;
            return new Tween(target, duration, t => target.alpha = from + (endValue - from) * t);
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            var from = target.color.a;
            return new Tween(target, duration, t =>
            {
                var color = target.color;
                color.a = from + (endValue - from) * t;
                target.color = color;
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            // All three axes start from the x scale here, unlike DOTween, which tweens each axis
            // from its own current value.
            var from = target.localScale.x;
            return new Tween(target, duration, t =>
            {
                var scale = from + (endValue - from) * t;
                target.localScale = new Vector3(scale, scale, scale);
            });
        }
    }
}
