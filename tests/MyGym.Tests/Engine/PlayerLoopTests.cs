using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MyGym.Tests.Engine
{
    /// <summary>Every test that runs the static frame loop joins this collection; it runs apart from all
    /// others, so no other test advances the loop meanwhile.</summary>
    [CollectionDefinition("PlayerLoop", DisableParallelization = true)]
    public class PlayerLoopCollection { }

    /// <summary>The frame loop rules the game rests on.</summary>
    [Collection("PlayerLoop")]
    public class PlayerLoopTests
    {
        private class Recorder : MonoBehaviour
        {
            public readonly List<string> calls = new List<string>();
            private void Awake() => calls.Add("Awake");
            private void OnEnable() => calls.Add("OnEnable");
            private void Start() => calls.Add("Start");
            private void Update() => calls.Add("Update");
        }

        private class Waiter : MonoBehaviour
        {
            public bool resumed;
            public IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); resumed = true; }
        }

        [Fact]
        public void StartRunsBeforeFirstUpdate()
        {
            var go = new GameObject("recorder");
            var r = go.AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, r.calls);
            PlayerLoop.RunFrame(0.1f);
            PlayerLoop.RunFrame(0.1f);
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "Update" }, r.calls);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void CoroutineResumesAfterWaitForSeconds()
        {
            var go = new GameObject("waiter");
            var w = go.AddComponent<Waiter>();
            w.StartCoroutine(w.Wait(0.5f));
            for (int i = 0; i < 4; i++) PlayerLoop.RunFrame(0.1f);
            Assert.False(w.resumed);
            for (int i = 0; i < 2; i++) PlayerLoop.RunFrame(0.1f);
            Assert.True(w.resumed);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void DestroyedObjectEqualsNullAfterEndOfFrame()
        {
            var go = new GameObject("doomed");
            var r = go.AddComponent<Recorder>();
            Object.Destroy(go);
            Assert.True(go != null);
            PlayerLoop.RunFrame(0.1f);
            Assert.True(go == null);
            Assert.True(r == null);
            Assert.Null(GameObject.Find("doomed"));
        }

        [Fact]
        public void AsyncContinuationRunsOnTheLoopThread()
        {
            PlayerLoop.Install();
            var loopThread = Thread.CurrentThread.ManagedThreadId;
            int continuationThread = -1;
            async void Run() { await Task.Yield(); continuationThread = Thread.CurrentThread.ManagedThreadId; }
            Run();
            Assert.Equal(-1, continuationThread);
            PlayerLoop.RunFrame(0.1f);
            Assert.Equal(loopThread, continuationThread);
        }

        [Fact]
        public void LoadSceneAsyncFiresSceneLoadedAndOwnsItsContent()
        {
            string loaded = null;
            void OnLoaded(Scene scene, LoadSceneMode mode) { loaded = scene.name; new GameObject("content"); }
            SceneManager.sceneLoaded += OnLoaded;
            try
            {
                var op = SceneManager.LoadSceneAsync("Arena", LoadSceneMode.Additive);
                Assert.False(op.isDone);
                for (int i = 0; i < 5 && !op.isDone; i++) PlayerLoop.RunFrame(0.1f);
                Assert.True(op.isDone);
                Assert.Equal("Arena", loaded);
                var scene = SceneManager.GetSceneByName("Arena");
                Assert.True(scene.isLoaded);
                var content = Assert.Single(scene.GetRootGameObjects());
                var unload = SceneManager.UnloadSceneAsync("Arena");
                for (int i = 0; i < 5 && !unload.isDone; i++) PlayerLoop.RunFrame(0.1f);
                Assert.True(content == null);
            }
            finally { SceneManager.sceneLoaded -= OnLoaded; }
        }
    }
}
