using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Engine
{
    /// <summary>Prefabs read from JSON: references inside a prefab point into each copy.</summary>
    [Collection("PlayerLoop")]
    public class PrefabTests
    {
        public class Marker : MonoBehaviour { }

        public class Holder : MonoBehaviour
        {
            [SerializeField] private Marker target;
            [NonSerialized] public bool awoken;
            public Marker Target => target;
            private void Awake() => awoken = true;
        }

        [Fact]
        public void CopyReferencesItsOwnChild()
        {
            var oldRoot = Resources.Root;
            var root = Path.Combine(Path.GetTempPath(), "prefab-test-" + Guid.NewGuid().ToString("N"));
            var name = "Holder" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(root, "Windows"));
            File.WriteAllText(Path.Combine(root, "Windows", name + ".prefab.json"), @"{""name"": ""Holder"",
                ""components"": [{""type"": ""MyGym.Tests.Engine.PrefabTests+Holder"", ""fields"": {""target"": ""#Child:MyGym.Tests.Engine.PrefabTests+Marker""}}],
                ""children"": [{""name"": ""Child"", ""components"": [{""type"": ""MyGym.Tests.Engine.PrefabTests+Marker""}]}]}");
            try
            {
                Resources.Root = root;
                var prefab = Resources.Load<Holder>("Windows/" + name);
                Assert.Single(Resources.LoadAll<Holder>("Windows"));
                var copy = UnityEngine.Object.Instantiate(prefab);
                Assert.False(prefab.awoken);
                Assert.True(copy.awoken);
                Assert.Same(copy.transform.Find("Child").GetComponent<Marker>(), copy.Target);
                Assert.NotSame(prefab.Target, copy.Target);
                UnityEngine.Object.DestroyImmediate(copy.gameObject);
            }
            finally
            {
                Resources.Root = oldRoot;
                Directory.Delete(root, true);
            }
        }
    }
}
