// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement). Scenes are not
// read from files: loading a scene by name makes an empty scene over a few frames, then fires
// sceneLoaded, whose handlers (the start program) make the scene's content; objects created while
// sceneLoaded runs belong to the loaded scene. Unloading destroys the scene's root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>The game loads its scenes beside the boot scene only.</summary>
    public enum LoadSceneMode { Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        private SceneManager.SceneData Data => SceneManager.Find(handle);

        public string name => Data?.name;
        public bool isLoaded => Data?.loaded ?? false;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return GameObject.All.Where(g => g && g.transform.parent == null && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int handle; public string name; public bool loaded; }

        /// <summary>Frames a load or unload takes before it completes.</summary>
        public static int FramesPerOperation { get; set; } = 2;

        private static readonly List<SceneData> scenes = new List<SceneData> { new SceneData { handle = 1, name = "", loaded = true } };
        private static readonly List<Func<bool>> operations = new List<Func<bool>>();
        private static int nextHandle = 2;
        private static int activeHandle = 1;
        /// <summary>The scene new objects go to: the one whose sceneLoaded is running, else the active one.</summary>
        internal static int CreationHandle => loadingHandle ?? activeHandle;
        private static int? loadingHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData Find(int handle) => scenes.FirstOrDefault(s => s.handle == handle);

        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0);
        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            activeHandle = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        /// <summary>
        /// Any name loads here, with no check that such a scene exists, unlike Unity, which logs an
        /// error and returns null for a scene it cannot find.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            var frames = 0;
            Schedule(() =>
            {
                frames++;
                op.progress = Math.Min(0.9f, 0.9f * frames / Math.Max(1, FramesPerOperation));
                if (frames < FramesPerOperation || !op.allowSceneActivation) return false;
                var data = new SceneData { handle = nextHandle++, name = sceneName, loaded = true };
                scenes.Add(data);
                var scene = new Scene(data.handle);
                loadingHandle = data.handle;
                try { sceneLoaded?.Invoke(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
                finally { loadingHandle = null; }
                op.Complete();
                return true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var data = Find(scene.handle);
            if (data == null || scenes.Count < 2) return null;
            var op = new AsyncOperation();
            var frames = 0;
            Schedule(() =>
            {
                op.progress = Math.Min(0.9f, 0.9f * ++frames / Math.Max(1, FramesPerOperation));
                if (frames < FramesPerOperation) return false;
                Unload(data);
                op.Complete();
                return true;
            });
            return op;
        }

        private static void Unload(SceneData data)
        {
            if (!scenes.Remove(data)) return;
            var scene = new Scene(data.handle);
            foreach (var go in scene.GetRootGameObjects()) Object.DestroyImmediate(go);
            data.loaded = false;
            if (activeHandle == data.handle && scenes.Count > 0) SetActiveScene(new Scene(scenes[0].handle));
            sceneUnloaded?.Invoke(scene);
        }

        private static void Schedule(Func<bool> step) { lock (operations) operations.Add(step); }

        /// <summary>Called by the loop once per frame: advances pending loads and unloads.</summary>
        internal static void Advance()
        {
            Func<bool>[] pending;
            lock (operations) pending = operations.ToArray();
            foreach (var step in pending)
                if (step()) lock (operations) operations.Remove(step);
        }
    }
}
