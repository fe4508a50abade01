// Stand-in for the Unity engine: Debug, Time, Application and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every message goes here; the start program prints it.</summary>
        public static event Action<LogType, string> MessageLogged;

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            if (MessageLogged != null) MessageLogged(type, text); else Console.WriteLine($"[{type}] {text}");
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// This is always false here; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
    }

    public static class Time
    {
        private static readonly DateTime startup = DateTime.UtcNow;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)((DateTime.UtcNow - startup).TotalSeconds + backgroundSeconds);
        /// <summary>Seconds the app spent in the background (PlayerLoop.PauseApplication): real time that ran on.</summary>
        private static double backgroundSeconds;
        internal static void AdvanceRealtime(float seconds) => backgroundSeconds += seconds;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // deltaTime has no upper cap here, unlike Unity, which limits it to
            // Time.maximumDeltaTime, so one long frame passes its whole length on to the game.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum RuntimePlatform { Android, LinuxPlayer }
    /// <summary>The game reads the system language by name (English here).</summary>
    public enum SystemLanguage { English }

    public static class Application
    {
        public static bool isPlaying { get; set; } = true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.example.gym";
        public static string productName { get; set; } = "Gym";
        public static string companyName { get; set; } = "Company";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; }
        /// <summary>Folders the start program names; never the user's real folders.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "gym-standin", "persistent");
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "gym-standin", "cache");
        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "gym-standin", "data");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;

        public static void Quit()
        {
            if (PlayerLoop.QuitRequested) return;
            PlayerLoop.QuitRequested = true;
            PlayerLoop.SendApplicationMessage("OnApplicationQuit");
            quitting?.Invoke();
            PlayerPrefs.SaveIfLoaded();
        }
        /// <summary>
        /// Only logs the address and opens nothing, where Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; text = System.Text.Encoding.UTF8.GetString(data); }
        public string text { get; }
        public byte[] bytes { get; }
        public override string ToString() => text;
    }

    /// <summary>Loads assets from one folder that the start program names (Resources.Root):
    /// text assets from files, ScriptableObjects from a JSON file per asset, prefabs from a
    /// ".prefab.json" file per prefab (see Prefabs), sprites from an image file (blank: art absent).</summary>
    public static class Resources
    {
        public static string Root { get; set; }
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        /// <summary>Readers for asset kinds other than text and JSON (views, prefabs) that the start program adds.</summary>
        public static readonly List<Func<string, Type, Object>> Loaders = new List<Func<string, Type, Object>>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var cached) && cached) return cached;
            var result = LoadUncached(path, type);
            if (result != null) cache[(path, type)] = result;
            return result;
        }

        private static Object LoadUncached(string path, Type type)
        {
            foreach (var loader in Loaders)
            {
                var o = loader(path, type);
                if (o != null) return o;
            }
            if (Root == null) return null;
            var prefab = Path.Combine(Root, path + Prefabs.Extension);
            if (Prefabs.IsPrefabType(type) && File.Exists(prefab)) return Prefabs.Load(prefab, type);
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(Prefabs.Extension)).OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
                return AssetSerializer.LoadScriptableObject(File.ReadAllText(file), type, Path.GetFileName(path));
            if (type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (type == typeof(Sprite) && !file.EndsWith(".json"))
            {
                var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                sprite.name = Path.GetFileName(path);
                return sprite;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            if (Root == null) return Array.Empty<Object>();
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return Array.Empty<Object>();
            return Directory.GetFiles(dir).Select(Path.GetFileName)
                .Select(f => f.EndsWith(Prefabs.Extension) ? f.Substring(0, f.Length - Prefabs.Extension.Length) : Path.GetFileNameWithoutExtension(f)).Distinct()
                .Select(n => Load(string.IsNullOrEmpty(path) ? n : path.TrimEnd('/') + "/" + n, type))
                .Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded and the request is finished before it is returned, unlike Unity,
            // where the request usually finishes on a later frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        /// <summary>
        /// Neither of these two frees anything, since the cache keeps every loaded asset, and the
        /// operation is already done when it is returned; Unity releases the memory.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object asset) { }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
