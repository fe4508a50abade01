/*
 * A scriptable asset whose Install method looks up each configured parent with GameObject.Find by
 * its path and creates a copy of the configured object under that parent. It also renames each
 * copy to mark it as placed by this installer.
 */
using GalraLio.InspectorHelpers;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace GalraLio.MyGym.Modules
{
    [CreateAssetMenu]
    public class SceneObjectInstaller : ScriptableObject
    {
        [EditorAssigned, ReorderableList, SerializeField]
        private ObjectPlacement[] objects;

        public void Install()
        {
            foreach (var o in objects)
            {
                var parent = GameObject.Find(o.Path);
                var instance = Instantiate(o.GameObject, parent.transform);
                // For example, an object named "Tree" is installed as "Tree [Module-installed]".
                instance.name = o.GameObject.name + " [Module-installed]";
            }
            
        }
        
        [System.Serializable]
        private class ObjectPlacement
        {
            public string Path;
            public GameObject GameObject;
        }
    }
}
