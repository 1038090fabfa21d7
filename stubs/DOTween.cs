// Stand-in for DOTween: called members only. A tween runs on the engine stand-in's frames from its start value to the
// end value, then calls OnComplete.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        private Action _onComplete;

        internal Tween(Component target, float duration, Action<float> set) => Engine.Run(target, Play(duration, set));

        public Tween OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        private IEnumerator Play(float duration, Action<float> set)
        {
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                set(t / duration);
                yield return null;
            }
            set(1);
            _onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            return new Tween(target, duration, t =>
            {
                float scale = from.x + (endValue - from.x) * t;
                target.localScale = new Vector3(scale, scale, scale);
            });
        }

        public static Tween DOColor(this Graphic target, Color endValue, float duration)
        {
            var from = target.color;
            return new Tween(target, duration, t => target.color = Color.Lerp(from, endValue, t));
        }

        /// <summary>
        /// Drops the target's tweens so they cannot resume, unlike DOTween, where DOPause only
        /// pauses them.
        /// </summary>
        public static void DOPause(this Component target) => Engine.Stop(target);
    }
}
