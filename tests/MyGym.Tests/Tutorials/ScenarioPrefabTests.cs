using System;
using System.IO;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Tutorials
{
    /// <summary>A scenario prefab's machine comes from its data: each live copy runs its steps, injected from the
    /// scene's "Game Context" like the steps made in code, and follows their transitions.</summary>
    [Collection("PlayerLoop")]
    public class ScenarioPrefabTests
    {
        public class Greeter { public string Said; }

        public class GreetStep : InjectableFsmStateAction
        {
            public string Greeting;
            [Inject] public Greeter Greeter { get; set; }
            public override void OnEnter() { base.OnEnter(); Greeter.Said = Greeting; Finish(); }
        }

        private class GameContext : MonoBehaviour, IBinderProvider
        {
            public IInjectionBinder Binder { get; } = new InjectionBinder();
        }

        [Fact]
        public void CopyOfTheScenarioPrefabRunsItsDataMadeStepAndMovesOn()
        {
            var oldRoot = Resources.Root;
            var root = Path.Combine(Path.GetTempPath(), "scenario-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Scenarios"));
            File.WriteAllText(Path.Combine(root, "Scenarios", "Greeting.prefab.json"), @"{""name"": ""Greeting"",
                ""components"": [{""type"": ""PlayMakerFSM"", ""fields"": {""states"": [
                  {""name"": ""Greet"", ""actions"": [{""type"": ""MyGym.Tests.Tutorials.ScenarioPrefabTests+GreetStep"", ""fields"": {""Greeting"": ""hello""}}],
                   ""transitions"": {""FINISHED"": ""Done""}},
                  {""name"": ""Done""}]}}]}");
            var context = new GameObject("Game Context");
            var greeter = new Greeter();
            context.AddComponent<GameContext>().Binder.Bind<Greeter>().ToValue(greeter);
            try
            {
                Resources.Root = root;
                var prefab = Resources.Load<PlayMakerFSM>("Scenarios/Greeting");
                var copy = UnityEngine.Object.Instantiate(prefab);
                PlayerLoop.RunFrame(0.1f);

                Assert.Equal("Done", copy.Fsm.ActiveStateName);
                Assert.Equal("hello", greeter.Said);
                Assert.Equal("", prefab.Fsm.ActiveStateName);
                UnityEngine.Object.DestroyImmediate(copy.gameObject);
            }
            finally
            {
                Resources.Root = oldRoot;
                UnityEngine.Object.DestroyImmediate(context);
                Directory.Delete(root, true);
            }
        }
    }
}
