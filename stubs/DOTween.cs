// Replacement for DOTween (DG.Tweening): tweens and sequences that advance in the engine's frame loop, linear unless an ease curve is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float elapsed;
        internal AnimationCurve ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool started, sequenced;
        public bool active { get; internal set; } = true;

        internal abstract float Duration { get; }
        /// <summary>Called once when the tween first runs: start values are read then.</summary>
        internal virtual void Begin() { }
        internal abstract void Goto(float time);

        internal void Advance(float deltaTime)
        {
            if (!started) { started = true; Begin(); }
            elapsed += deltaTime;
            float duration = Duration;
            bool done = loops >= 0 && elapsed >= duration * loops;
            float total = done ? duration * loops : elapsed;
            int loop = duration > 0 ? (int)(total / duration) : 0;
            float local = duration > 0 ? total - loop * duration : 0;
            if (done && loop > 0) { loop--; local = duration; }
            // LoopType.Incremental is handled as Restart in this stub, whereas DOTween adds each
            // loop's change onto the last.
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            // Without a curve this stub moves linearly, while DOTween's default ease is OutQuad.
            if (ease != null && duration > 0) local = ease.Evaluate(local / duration) * duration;
            Goto(local);
            if (done) active = false;
        }

        internal void Complete()
        {
            if (loops >= 0) Advance(Duration * loops - elapsed);
            active = false;
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action begin;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.begin = begin; this.apply = apply;
        }

        internal override float Duration => duration;
        internal override void Begin() => begin();
        internal override void Goto(float time) => apply(duration > 0 ? time / duration : 1);
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float length;

        internal override float Duration => length;

        public Sequence AppendInterval(float interval) { length += interval; return this; }

        public Sequence Append(Tween t)
        {
            t.sequenced = true;
            items.Add((length, t));
            length += t.Duration;
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (var (start, tween) in items)
            {
                if (time < start) continue;
                if (!tween.started) { tween.started = true; tween.Begin(); }
                // Nested tweens are driven here by raw time, so their own ease is ignored inside a
                // sequence, unlike DOTween.
                tween.Goto(Math.Min(time - start, tween.Duration));
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        /// <summary>Advances every playing tween; the engine calls this once a frame.</summary>
        internal static void Advance(float deltaTime)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.active && !t.sequenced) t.Advance(deltaTime);
                if (!t.active || t.sequenced) tweens.Remove(t);
            }
        }

        internal static void Kill(object target, bool complete)
        {
            foreach (var t in tweens.Where(t => t.target == target && t.active).ToList())
            {
                if (complete) t.Complete();
                t.active = false;
            }
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return Add(new Tweener(setter, duration, () => from = getter(), t => setter(from + (endValue - from) * t)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.ease = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub tweens localEulerAngles component by component, so RotateMode.Fast can turn
        /// the long way: 350 to 10 goes back through 180. DORotate in DOTween sets world rotation,
        /// not local.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default;
            Vector3 to = default;
            return DOTween.Add(new Tweener(target, duration,
                () => { from = target.localEulerAngles; to = mode == RotateMode.LocalAxisAdd ? from + endValue : endValue; },
                t => target.localEulerAngles = from + (to - from) * t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = from + (new Vector3(endValue, endValue, endValue) - from) * t));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color.a, t =>
            {
                var c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            }));
        }

        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
