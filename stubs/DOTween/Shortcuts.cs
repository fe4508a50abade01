// Stand-in for DOTween (DG.Tweening): the static entry points (DOTween, DOVirtual), the fluent settings and
// the component shortcuts (DOMove, DOScale, DORotate, DOPunchScale, DOShakeRotation, DOFade...) the game calls.
using System;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Value(null, () => getter(), v => setter(v), endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every top-level tween whose target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Only tweens whose target equals the argument match here; DOTween also kills tweens
            // whose id equals it, but no id can be set in this stub.
            var found = TweenManager.Active.Where(t => t.active && t.parent == null && Equals(t.target, targetOrId)).ToList();
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }

        /// <summary>
        /// Matches by target only, while DOTween also matches a tween whose id equals the argument.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            TweenManager.Active.Any(t => t.active && !t.completed && Equals(t.target, targetOrId) && (!alsoCheckIfIsPlaying || t.playing));
    }

    public static class DOVirtual
    {
        /// <summary>Calls back once after the delay (by default unaffected by the time scale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tweener(null, 0f, (f, r) => null) { delay = Math.Max(0f, delay), onComplete = callback, unscaled = ignoreTimeScale, ease = Ease.Linear };

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(() => value, v => { value = v; onVirtualUpdate(v); }, to, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        private static Tweener V3(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Tweener.Value(t, get, set, end, duration, Vector3.LerpUnclamped, (a, b) => a + b);

        private static Tweener Axis(Transform t, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration) =>
            Tweener.Value(t, () => get()[axis], v => { var p = get(); p[axis] = v; set(p); }, end, duration, Mathf.LerpUnclamped, (a, b) => a + b);

        /// <summary>
        /// The snapping flag is ignored in this stub; in DOTween, true rounds every tweened value
        /// to whole numbers. The same holds for the other move shortcuts below.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V3(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.position, v => t.position = v, 1, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) =>
            Axis(t, () => t.localPosition, v => t.localPosition = v, 2, endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns to the given euler angles by the shortest way (relative: by the given angles).</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, duration, (from, relative) =>
            {
                Quaternion current = t.rotation, to = relative ? current * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
                Quaternion a = from ? to : current, b = from ? current : to;
                return v => t.rotation = Quaternion.Lerp(a, b, v);
            });

        /// <summary>Swings the scale towards start + punch and back, dying out; it ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener(t, duration, (from, relative) =>
            {
                // Elasticity is ignored here, so the sine wave always swings equally past both
                // sides of the start scale. In DOTween, elasticity sets how far (0 to 1) the scale
                // goes beyond the start when bouncing back, and 1 gives a full swing to the
                // opposite scale.
                var start = t.localScale;
                return v => { v = Cycle(v); t.localScale = start + punch * (Mathf.Sin(v * Mathf.PI * (vibrato + 1)) * (1f - v)); };
            }).SetEase(Ease.Linear);

        /// <summary>Shakes the local rotation by random angles within the strength, dying out; it ends at the start rotation.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            new Tweener(t, duration, (from, relative) =>
            {
                // Randomness is ignored in this stub, and every axis gets a fresh independent
                // random angle each frame. DOTween uses randomness to limit how far each shake's
                // direction may turn from the previous one.
                var start = t.localEulerAngles;
                return v =>
                {
                    v = Cycle(v);
                    float fade = fadeOut || v >= 1f ? 1f - v : 1f;
                    Func<float> r = () => (float)(random.NextDouble() * 2 - 1) * fade;
                    t.localEulerAngles = start + new Vector3(strength.x * r(), strength.y * r(), strength.z * r());
                };
            }).SetEase(Ease.Linear);

        /// <summary>Position within the current loop; a loop's end counts as 1, not as the next loop's 0.</summary>
        private static float Cycle(float v) { float f = v - (float)Math.Floor(v); return f == 0f && v > 0f ? 1f : f; }

        public static Tweener DOFade(this AudioSource source, float endValue, float duration) =>
            Tweener.Value(source, () => source.volume, v => source.volume = v, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DORewind(this Component target, bool includeDelay = true)
        {
            var found = TweenManager.Active.Where(t => t.active && t.parent == null && Equals(t.target, target)).ToList();
            found.ForEach(t => t.Rewind(includeDelay));
            return found.Count;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>The tree imports this namespace; nothing in it is called.</summary>
    internal static class NamespaceMarker { }
}
