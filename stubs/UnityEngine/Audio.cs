// Stand-in for the Unity engine's audio (AudioClip, AudioSource, UnityEngine.Audio.AudioMixer).
// Nothing is heard; a played clip counts as playing until its length has passed (real time), so
// code that waits for a sound to end goes on.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        private float startedAt = float.NegativeInfinity;
        private float pausedAt = float.NaN;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        private float Now => Time.unscaledTime;
        private float Length => clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f);

        public bool isPlaying => clip != null && float.IsNaN(pausedAt) && (loop ? startedAt > float.NegativeInfinity : Now - startedAt < Length);
        public float time
        {
            get => clip == null || startedAt == float.NegativeInfinity ? 0f : ((float.IsNaN(pausedAt) ? Now : pausedAt) - startedAt) % Mathf.Max(Length, 0.0001f);
            set => startedAt = (float.IsNaN(pausedAt) ? Now : pausedAt) - value;
        }

        public void Play() { startedAt = Now; pausedAt = float.NaN; }
        public void PlayDelayed(float delay) { startedAt = Now + delay; pausedAt = float.NaN; }
        public void Stop() { startedAt = float.NegativeInfinity; pausedAt = float.NaN; }
        public void Pause() { if (isPlaying) pausedAt = Now; }
        public void UnPause() { if (!float.IsNaN(pausedAt)) { startedAt += Now - pausedAt; pausedAt = float.NaN; } }
        /// <summary>A one-shot plays beside the current clip and changes nothing that can be observed.</summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>Keeps exposed parameters; an unknown one reads as absent.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
    }
}
