// Stand-in for DOTween (DG.Tweening), not DOTween: the tween types, enums and callbacks the game uses.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, OutQuad, OutCubic, OutCirc }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear }
    public enum PathMode { Sidescroller2D }
    public enum ScrambleMode { Numerals }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay;
        internal double elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool isRelative, unscaled, started, complete, active = true;
        internal TweenCallback onStepComplete, onComplete;

        internal Tween() { DOTween.Add(this); }

        internal abstract void Startup();
        // Sets the tween at a position (seconds) inside one loop.
        internal abstract void Goto(float position);
        internal abstract bool TargetDestroyed();

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed >= delay) Seek((float)(elapsed - delay));
        }

        internal void Seek(float time)
        {
            if (!started) { started = true; Startup(); }
            complete = loops >= 0 && time >= duration * loops;
            int loop = complete ? loops - 1 : duration > 0 ? (int)(time / duration) : 0;
            float position = complete ? duration : time - loop * duration;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position);
            if (!complete) return;
            // Here OnStepComplete fires once, at the final completion; DOTween fires it after
            // every loop cycle.
            onStepComplete?.Invoke();
            onComplete?.Invoke();
            DoKill();
        }

        internal void DoComplete()
        {
            if (active && loops >= 0) Seek(duration * loops);
        }

        internal void DoKill()
        {
            active = false;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            ease = Ease.OutQuad;
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Goto(float position) => apply(position >= duration ? 1 : DOTween.Evaluate(ease, position / duration));
        internal override bool TargetDestroyed() => target is UnityEngine.Object o && o == null;
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        float _last;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween tween)
        {
            DOTween.Remove(tween);
            _items.Add((duration, tween));
            duration += tween.duration;
        }

        internal override void Startup() { }

        internal override void Goto(float position)
        {
            float p = DOTween.Evaluate(ease, duration > 0 ? position / duration : 1) * duration;
            float from = Math.Min(_last, p);
            _last = p;
            foreach (var (start, tween) in _items)
            {
                float end = start + tween.duration;
                if (start > p || end < from) continue;
                if (!tween.started) { tween.started = true; tween.Startup(); }
                tween.Goto(p >= end ? tween.duration : p - start);
            }
        }

        internal override bool TargetDestroyed() => _items.Exists(i => i.tween.TargetDestroyed());
    }
}
