// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences that advance on the engine's frame loop
// (PlayerLoop.BeforeFrame), change the tweened value over their duration with easing, delays and loops, and
// fire their callbacks. Tweens on a destroyed target are killed silently; a callback's exception is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        public TweenCallback onComplete, onStart;
        public object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, isFrom, unscaled, playing = true, started, completed, active = true;
        internal Sequence parent;

        internal Tween(float duration) { this.duration = Math.Max(0f, duration); TweenManager.Add(this); }

        /// <summary>Captures start values when the tween first starts (after its delay).</summary>
        internal virtual void Startup() { }
        /// <summary>Applies the eased position (0..1, plus the loop number for incremental loops).</summary>
        internal abstract void Evaluate(float t);
        internal virtual void Killed() { }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(1, loops);

        /// <summary>Moves the tween to the given time since its creation (delay included).</summary>
        internal void Goto(float time)
        {
            if (!active || completed) return;
            elapsed = time;
            if (time < delay) return;
            if (!started) { started = true; Startup(); Fire(onStart); if (!active) return; }
            float local = time - delay;
            int count = Math.Max(1, loops);
            bool done = loops >= 0 && local >= duration * count;
            int loop; float pos;
            if (done) { loop = count - 1; pos = 1f; }
            else if (duration <= 0f) { loop = 0; pos = 1f; }
            else { loop = (int)(local / duration); pos = (local - loop * duration) / duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1f - pos;
            Evaluate(Easing.Evaluate(ease, pos) + (loopType == LoopType.Incremental ? loop : 0));
            if (!done || !active) return;
            completed = true;
            Fire(onComplete);
            if (parent == null) Kill();
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            Killed();
        }

        /// <summary>Jumps to the end (an endless loop ends its current loop) and fires the completion callbacks.</summary>
        internal void Complete()
        {
            if (!active || completed) return;
            if (loops < 0) loops = Math.Max(1, (int)((elapsed - delay) / Math.Max(duration, 1e-6f)) + 1);
            Goto(FullDuration);
        }

        /// <summary>Goes back to the start values and pauses.</summary>
        internal void Rewind(bool includeDelay)
        {
            if (!active) return;
            if (started) Evaluate(Easing.Evaluate(ease, 0f));
            started = completed = false;
            elapsed = includeDelay ? 0f : delay;
            playing = false;
        }

        public void Play() => playing = true;
        public bool IsComplete() => completed;
    }

    /// <summary>A tween that changes one value (through a getter/setter, or a custom path such as a punch or shake).</summary>
    public class Tweener : Tween
    {
        private readonly Func<bool, bool, Action<float>> build;
        private Action<float> apply;

        /// <param name="build">Given (from, relative), reads the current value and returns the function that applies position t.</param>
        internal Tweener(object target, float duration, Func<bool, bool, Action<float>> build) : base(duration)
        {
            this.target = target;
            this.build = build;
        }

        internal override void Startup() { if (apply == null) apply = build(isFrom, isRelative); }
        internal override void Evaluate(float t) => apply?.Invoke(t);

        /// <summary>Tweens from the given value to the current one; the start value is applied at once.</summary>
        public Tweener From(bool isRelative = false)
        {
            isFrom = true;
            this.isRelative |= isRelative;
            apply = build(true, this.isRelative);
            apply(0f);
            return this;
        }

        internal static Tweener Value<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) =>
            new Tweener(target, duration, (from, relative) =>
            {
                T current = get();
                T to = relative ? add(current, end) : end;
                T a = from ? to : current, b = from ? current : to;
                return t => set(lerp(a, b, t));
            });
    }

    /// <summary>Tweens and callbacks placed on one timeline and played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal Sequence() : base(0f) { ease = Ease.Linear; }

        internal override void Evaluate(float t)
        {
            float time = t * duration;
            foreach (var (at, tween) in items.ToArray()) tween.Goto(time - at);
        }

        private Sequence Nest(float at, Tween tween)
        {
            if (tween == null) return this;
            tween.parent = this;
            items.Add((at, tween));
            duration = Math.Max(duration, at + tween.FullDuration);
            return this;
        }

        internal override void Killed() { foreach (var (_, tween) in items) tween.Kill(); }

        public Sequence Append(Tween t) => Nest(duration, t);
        public Sequence Insert(float atPosition, Tween t) => Nest(atPosition, t);
        public Sequence AppendCallback(TweenCallback callback) => Nest(duration, new Tweener(null, 0f, (f, r) => null) { onComplete = callback });
    }

    /// <summary>Holds every live tween (nested ones too) and advances the top-level ones once per frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager() { PlayerLoop.BeforeFrame += Update; }

        internal static void Add(Tween t) { lock (tweens) tweens.Add(t); }
        internal static void Remove(Tween t) { lock (tweens) tweens.Remove(t); }
        internal static Tween[] Active { get { lock (tweens) return tweens.ToArray(); } }

        private static void Update()
        {
            foreach (var t in Active)
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && !o) { t.Kill(); continue; }
                try { t.Goto(t.elapsed + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }
    }
}
