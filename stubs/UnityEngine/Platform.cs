// Stand-in for the Unity engine: PlayerPrefs (kept in a JSON file in a folder the start program
// names), Random (seedable), Screen, SystemInfo, QualitySettings, layers and small utilities.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string folder;

        /// <summary>The folder holding the prefs file; Application.persistentDataPath when not set.</summary>
        public static string Folder { get => folder ?? Application.persistentDataPath; set { folder = value; store = null; } }
        private static string FilePath => Path.Combine(Folder, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (store != null) return store;
                store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                return store;
            }
        }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Remove(key);
        public static void DeleteAll() => store = new Store();
        private static void Remove(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }

        internal static void SaveIfLoaded() { if (store != null) Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>
        /// NextDouble gives a value in [0, 1), so 1 never comes out, while Unity's Random.value can
        /// return 1 as well as 0.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        /// <summary>Integer in [min, max) (min when max is not above it).</summary>
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        /// <summary>Float in [min, max].</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = value * 2f * Mathf.PI; var r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }
    }

    /// <summary>The screen the game believes it draws to; the start program may set its size.</summary>
    public static class Screen
    {
        /// <summary>
        /// These can be set and otherwise keep the fixed numbers below, while Unity's Screen.width
        /// and height are read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel { get; set; } = "Desktop";
    }

    public static class QualitySettings
    {
        public static int asyncUploadTimeSlice { get; set; }
        public static int vSyncCount { get; set; }
        /// <summary>
        /// Does nothing, so the quality level never changes, while Unity switches to the level at
        /// the given index.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        private int mask;

        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        /// <summary>Layers the game names get the next free index the first time they are asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            lock (names)
            {
                var i = names.IndexOf(layerName);
                if (i >= 0) return i;
                if (names.Count >= 32) return -1;
                // Unity gives -1 for any name not set up as a layer in the project; here a new
                // name is added instead, and -1 comes back only once 32 names fill the list.
                names.Add(layerName);
                return names.Count - 1;
            }
        }
    }

    public static class SortingLayer
    {
        /// <summary>There is one sorting layer, "Default", with id and value 0.</summary>
        public static int GetLayerValueFromID(int id) => 0;
    }

    public static class ColorUtility
    {
        private static string Hex(float v) => ((int)Math.Round(Mathf.Clamp01(v) * 255f)).ToString("X2");
        public static string ToHtmlStringRGB(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b);
        public static string ToHtmlStringRGBA(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b) + Hex(c.a);
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>Java bridge: there is no Java here, so lookups give nothing and calls do nothing.</summary>
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) => 0;
        public static IntPtr ExceptionOccurred() => IntPtr.Zero;
        public static void ExceptionDescribe() { }
        public static void ExceptionClear() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T GetStatic<T>(string fieldName) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
