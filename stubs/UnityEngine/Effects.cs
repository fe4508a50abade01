// Stand-in for the Unity engine: particle systems, sprite renderers and the timeline player
// (UnityEngine.Playables). Nothing is drawn; properties are kept and a director plays its
// duration with the loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private int maxParticles;

        /// <summary>A view of the system's main settings; writes go through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
        }

        /// <summary>A view of the system's emission settings; writes go through to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        /// <summary>A value that is a constant or a curve scaled by a multiplier.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; curve = null; curveMultiplier = 1f; }
            public float constant { get; set; }
            public AnimationCurve curve { get; set; }
            public float curveMultiplier { get; set; }
            public float Evaluate(float time) => curve == null ? constant : curve.Evaluate(time) * curveMultiplier;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        private MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public void Play() { }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public void Clear() => values.Clear();
        public void SetFloat(int id, float value) => values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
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
        public event Action<PlayableDirector> stopped;

        public void Play() { state = PlayState.Playing; played?.Invoke(this); }
        public void Stop() { var was = state == PlayState.Playing; state = PlayState.Paused; time = initialTime; if (was) stopped?.Invoke(this); }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
