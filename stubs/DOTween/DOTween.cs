// Stand-in for DOTween (DG.Tweening), not DOTween: runs the tweens on the stand-in engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            StandIn.onUpdate += Update;
            StandIn.onReset += Clear;
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween) => _tweens.Add(tween);
        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static int ForTarget(object target, Action<Tween> action)
        {
            var found = _tweens.FindAll(t => t.target == target);
            found.ForEach(action);
            return found.Count;
        }

        static void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.active) continue;
                if (tween.TargetDestroyed()) { tween.DoKill(); continue; }
                // safe mode: a tween whose update or callback throws is logged and killed, the others run on
                try { tween.Advance(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogWarning("DOTween safe mode: " + e.Message); tween.DoKill(); }
            }
        }

        static void Clear()
        {
            foreach (var tween in _tweens) tween.active = false;
            _tweens.Clear();
        }

        internal static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.OutCubic: return (x - 1) * (x - 1) * (x - 1) + 1;
                case Ease.OutCirc: return MathF.Sqrt(1 - (x - 1) * (x - 1));
                // Any ease other than Linear, OutCubic and OutCirc follows the OutQuad curve in
                // this stub, unlike DOTween, which gives each ease type its own curve.
                default: return -x * (x - 2);
            }
        }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tweener = new Tweener(target, duration);
            T from = default, to = default;
            tweener.startup = () => { from = getter(); to = tweener.isRelative ? add(from, endValue) : endValue; };
            tweener.apply = f => setter(f >= 1 ? to : lerp(from, to, f));
            return tweener;
        }

        internal static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration) =>
            To(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        internal static Tweener To(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration) =>
            To(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        internal static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            To(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var sequence = new Sequence { duration = delay, unscaled = ignoreTimeScale };
            sequence.onStepComplete = callback;
            return sequence;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(null, () => value, v => onVirtualUpdate(value = v), to, duration);
        }
    }
}
