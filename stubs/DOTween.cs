// Stand-in for DOTween (DG.Tweening), which can't be had here: only the members this project
// calls. Tweens are stepped by the stand-in's frame loop (UnityEngine.Engine).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only OutQuad and InOutQuart exist here, out of DOTween's many eases.
    /// </summary>
    public enum Ease
    {
        OutQuad, InOutQuart
    }

    public class Tweener
    {
        internal static List<Tweener> active = new List<Tweener>();

        private UnityEngine.Object target;
        private Func<Vector3> getter;
        private Action<Vector3> setter;
        private Vector3 from;
        private Vector3 to;
        private float duration;
        private float delay;
        private float elapsed;
        private bool started;
        private Ease ease = Ease.OutQuad;
        private Action onComplete;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.to = to;
            this.duration = duration;
            active.Add(this);
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal static void UpdateAll(float deltaTime)
        {
            foreach (Tweener tweener in active.ToArray())
            {
                if (!tweener.Update(deltaTime))
                {
                    active.Remove(tweener);
                }
            }
        }

        // Returns false once the tween is over, or its target was destroyed.
        private bool Update(float deltaTime)
        {
            // Here a tween ends silently once its target is destroyed.
            if (!target)
            {
                return false;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return true;
            }
            if (!started)
            {
                from = getter();
                started = true;
            }
            float t = (elapsed - delay) / duration;
            if (t < 1)
            {
                float k = ease == Ease.InOutQuart
                    ? (t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (1 - t) * (1 - t) * (1 - t) * (1 - t))
                    : 1 - (1 - t) * (1 - t);
                setter(new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k));
                return true;
            }
            setter(to);
            onComplete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition, v => target.localPosition.x = v.x, new Vector3(endValue, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition, v => target.localPosition.y = v.y, new Vector3(0, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.value, 0), v => target.value = v.x, new Vector3(endValue, 0), duration);
        }
    }
}
