// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType, LTSpline): tweens kept in a fixed pool of
// descriptors that advance on the engine's frame loop (PlayerLoop.BeforeFrame), change the tweened value
// (position, scale, rotation, canvas alpha, plain values) over their time with delays, easing and ping-pong
// loops, then call their completion callback. Tweens whose object was destroyed are dropped.
using System;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInCubic, easeOutQuint, easeInOutSine, easeInBack, easeOutBack, animationCurve
}

/// <summary>One running tween (a pooled slot: toggle is true while it runs).</summary>
public class LTDescr
{
    public bool toggle;
    public Transform trans;
    public RectTransform rectTransform => trans as RectTransform;
    public int id { get; internal set; }

    internal float time, delay, passed;
    internal bool started, hasFrom;
    internal Vector3 from;
    internal int loops;                 // ping-pong round trips left (-1: endless); 0 plays once
    internal LeanTweenType easeType;
    internal AnimationCurve curve;
    internal Func<LTDescr, Action<float>> build;
    internal Action<float> apply;
    internal Action onComplete;
    internal Action<Color> onUpdateColor;

    internal void Reset()
    {
        toggle = started = hasFrom = false;
        trans = null; curve = null;
        time = delay = passed = 0f; loops = 0; easeType = LeanTweenType.linear;
        build = null; apply = null; onComplete = null; onUpdateColor = null;
    }

    public LTDescr setEase(LeanTweenType easeType) { this.easeType = easeType; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { curve = easeCurve; easeType = LeanTweenType.animationCurve; return this; }
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setDelay(float delay) { this.delay = Math.Max(0f, delay); return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
    /// <summary>Plays there and back the given number of times (endless when negative).</summary>
    public LTDescr setLoopPingPong(int loops = -1) { this.loops = loops == 0 ? 1 : loops; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }

    internal float Ease(float t)
    {
        const float back = 1.70158f;
        switch (easeType)
        {
            case LeanTweenType.animationCurve: return curve != null ? curve.Evaluate(t) : t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
            case LeanTweenType.easeOutBack: { var u = t - 1f; return 1f + (back + 1f) * u * u * u + back * u * u; }
            default: return t;
        }
    }

    /// <summary>Advances by dt; false once the tween has finished.</summary>
    internal bool Step(float dt)
    {
        passed += dt;
        if (passed < delay) return true;
        if (!started) { started = true; apply = build(this); }
        float local = passed - delay;
        int legs = loops == 0 ? 1 : loops * 2;
        bool done = loops >= 0 && local >= time * legs;
        float t;
        int leg;
        if (done || time <= 0f) { leg = legs - 1; t = 1f; done = loops >= 0; }
        else { leg = (int)(local / time); t = (local - leg * time) / time; }
        if (loops != 0 && leg % 2 == 1) t = 1f - t;
        apply(Ease(t));
        return !done;
    }
}

/// <summary>A Catmull-Rom path through the given points; the first and last points only shape the ends.</summary>
public class LTSpline
{
    private readonly Vector3[] pts;

    public LTSpline(params Vector3[] pts) { this.pts = pts; }

    /// <summary>The point at ratio 0..1 along the path (from pts[1] to pts[n-2]).</summary>
    public Vector3 point(float ratio)
    {
        int segments = pts.Length - 3;
        if (segments < 1) return pts.Length > 1 ? pts[1] : pts[0];
        float u = Mathf.Clamp01(ratio) * segments;
        int i = Math.Min((int)u, segments - 1);
        float t = u - i, t2 = t * t, t3 = t2 * t;
        Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}

public class LeanTween
{
    private static LTDescr[] tweens;
    private static int counter;
    public static int maxSearch = -1;
    public static int maxSimulataneousTweens { get; private set; } = 400;

    /// <summary>
    /// Tweens advance on PlayerLoop.BeforeFrame here. The real library instead drives them from the
    /// Update of a LeanTween component that it creates on a hidden object in the scene.
    /// </summary>
    static LeanTween() { PlayerLoop.BeforeFrame += Update; }

    public static int tweensRunning
    {
        get { int n = 0; for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle) n++; return n; }
    }

    /// <summary>Sizes the pool; ignored once tweens have been created.</summary>
    public static void init(int maxSimultaneousTweens)
    {
        if (tweens != null) return;
        maxSimulataneousTweens = maxSimultaneousTweens;
        tweens = new LTDescr[maxSimultaneousTweens];
        for (int i = 0; i < tweens.Length; i++) tweens[i] = new LTDescr();
    }

    private static LTDescr Add(GameObject go, float time, Func<LTDescr, Action<float>> build)
    {
        init(maxSimulataneousTweens);
        int slot = Array.FindIndex(tweens, d => !d.toggle);
        // This stub throws when every slot is in use. LeanTween instead logs this error and
        // returns null, so a caller gets a null descriptor rather than an exception.
        if (slot < 0) throw new InvalidOperationException("LeanTween - You have run out of available spaces for tweening. Raise the number passed to LeanTween.init().");
        var d = tweens[slot];
        d.Reset();
        d.toggle = true;
        d.id = ++counter;
        d.trans = go != null ? go.transform : null;
        d.time = Math.Max(0f, time);
        d.build = build;
        maxSearch = Math.Max(maxSearch, slot);
        return d;
    }

    private static LTDescr AddVector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to) =>
        Add(go, time, d => { var a = d.hasFrom ? d.from : get(); return t => set(Vector3.LerpUnclamped(a, to, t)); });

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        AddVector(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, to);

    public static LTDescr move(GameObject gameObject, Transform to, float time) =>
        Add(gameObject, time, d => { var a = gameObject.transform.position; return t => gameObject.transform.position = Vector3.LerpUnclamped(a, to.position, t); });

    public static LTDescr move(GameObject gameObject, LTSpline to, float time) =>
        Add(gameObject, time, d => t => gameObject.transform.position = to.point(t));

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        AddVector(gameObject, time, () => gameObject.transform.localPosition, v => gameObject.transform.localPosition = v, to);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Add(gameObject, time, d =>
        {
            var a = d.hasFrom ? d.from.y : gameObject.transform.localPosition.y;
            return t => { var p = gameObject.transform.localPosition; p.y = Mathf.LerpUnclamped(a, to, t); gameObject.transform.localPosition = p; };
        });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        AddVector(gameObject, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, to);

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale(rectTrans.gameObject, to, time);

    /// <summary>Turns to the given euler angles.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, d =>
        {
            var a = d.hasFrom ? Quaternion.Euler(d.from) : gameObject.transform.rotation;
            var b = Quaternion.Euler(to);
            return t => gameObject.transform.rotation = Quaternion.Lerp(a, b, t);
        });

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup.gameObject, time, d =>
        {
            var a = d.hasFrom ? d.from.x : canvasGroup.alpha;
            return t => canvasGroup.alpha = Mathf.LerpUnclamped(a, to, t);
        });

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, time, d => t => callOnUpdate(Mathf.LerpUnclamped(from, to, t)));

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time) =>
        Add(gameObject, time, d => t => d.onUpdateColor?.Invoke(from + (to + from * -1f) * t));

    public static bool isTweening(GameObject gameObject)
    {
        if (tweens == null || gameObject == null) return false;
        var tr = gameObject.transform;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].trans == tr) return true;
        return false;
    }

    public static bool isTweening(int uniqueId)
    {
        if (tweens == null) return false;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].id == uniqueId) return true;
        return false;
    }

    /// <summary>Stops the object's tweens without calling their completion.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (tweens == null || gameObject == null) return;
        var tr = gameObject.transform;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].trans == tr) tweens[i].Reset();
    }

    public static void cancel(int uniqueId)
    {
        if (tweens == null) return;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].id == uniqueId) tweens[i].Reset();
    }

    public static void cancelAll()
    {
        if (tweens == null) return;
        for (int i = 0; i <= maxSearch; i++) tweens[i].Reset();
        maxSearch = -1;
    }

    private static void Update()
    {
        if (tweens == null) return;
        float dt = Time.deltaTime;
        for (int i = 0; i <= maxSearch; i++)
        {
            var d = tweens[i];
            if (!d.toggle) continue;
            int id = d.id;
            bool running;
            if (d.trans is object && !d.trans) { d.Reset(); continue; }
            try { running = d.Step(dt); }
            catch (Exception e) { Debug.LogException(e); d.Reset(); continue; }
            if (running || d.id != id || !d.toggle) continue;
            var callback = d.onComplete;
            d.Reset();
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
