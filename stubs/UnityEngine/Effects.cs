// Stand-in for the Unity engine: particle systems, sprite/line renderers, lights and the
// timeline player (UnityEngine.Playables). Nothing is drawn; properties are kept, particle
// systems stop after their duration and a director plays its duration with the loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float startedAt = float.NaN;
        private float duration = 5f;
        private bool looping = true;
        private int maxParticles = 1000;

        /// <summary>A view of the system's main settings; writes go through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.looping; set => system.looping = value; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
        }

        /// <summary>A view of the system's emission settings; writes go through to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        /// <summary>A value that is a constant or a curve scaled by a multiplier.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; curve = null; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { constant = 0f; this.curve = curve; curveMultiplier = multiplier; }
            public float constant { get; set; }
            public AnimationCurve curve { get; set; }
            public float curveMultiplier { get; set; }
            public float Evaluate(float time) => curve == null ? constant : curve.Evaluate(time) * curveMultiplier;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        private bool emissionEnabled = true;
        private MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public bool isPlaying => !float.IsNaN(startedAt) && (looping || Time.time - startedAt < duration);
        public bool isStopped => !isPlaying;
        public int particleCount => isPlaying ? maxParticles : 0;
        public void Play() => Play(true);
        public void Play(bool withChildren) { startedAt = Time.time; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { startedAt = float.NaN; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Clear() { }
        public void Emit(int count) { }
        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public bool isEmpty => values.Count == 0;
        public void Clear() => values.Clear();
        public void SetFloat(int id, float value) => values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => values.TryGetValue(id, out var v) && v is Color c ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>Plays a timeline of the given duration: time advances with the loop and the
    /// director stops (firing stopped) when it reaches the end.</summary>
    public class PlayableDirector : Behaviour
    {
        public double time { get; set; }
        public double initialTime { get; set; }
        public double duration { get; set; }
        public PlayState state { get; private set; }
        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public void Play() { state = PlayState.Playing; played?.Invoke(this); }
        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() => state = PlayState.Playing;
        public void Stop() { var was = state == PlayState.Playing; state = PlayState.Paused; time = initialTime; if (was) stopped?.Invoke(this); }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
