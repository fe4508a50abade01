using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio
{
    /// <summary>
    /// Hierarchy helpers for scene objects. "Deep" lookups search all descendants breadth first
    /// (the object itself excluded), so a nearer match comes before a deeper one.
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>The component T of the scene object with that name, or null.</summary>
        public static T FindComponent<T>(string objectName) where T : Component
        {
            var found = GameObject.Find(objectName);
            return found != null ? found.GetComponent<T>() : null;
        }

        /// <summary>
        /// The component T of the object named childName: the object itself when it has that
        /// name, else its nearest descendant with it; null when there is none.
        /// </summary>
        public static T GetComponentInSelfOrChild<T>(this GameObject gameObject, string childName) where T : Component
        {
            var holder = gameObject.name == childName ? gameObject.transform : gameObject.transform.FindDeepChild(childName);
            return holder != null ? holder.GetComponent<T>() : null;
        }

        /// <summary>The component T of the nearest descendant named childName, or null.</summary>
        public static T GetComponentInChild<T>(this Transform transform, string childName) where T : Component
        {
            var child = transform.FindDeepChild(childName);
            return child != null ? child.GetComponent<T>() : null;
        }

        public static T GetComponentInChild<T>(this GameObject gameObject, string childName) where T : Component
        {
            return gameObject.transform.GetComponentInChild<T>(childName);
        }

        public static GameObject FindChild(this GameObject gameObject, string childName)
        {
            var child = gameObject.transform.FindDeepChild(childName);
            return child != null ? child.gameObject : null;
        }

        public static Transform FindDeepChild(this Transform transform, string childName)
        {
            return transform.Descendants().FirstOrDefault(child => child.name == childName);
        }

        public static IEnumerable<Transform> FindDeepChilds(this Transform transform, string childName)
        {
            return transform.Descendants().Where(child => child.name == childName);
        }

        public static IEnumerable<GameObject> FindDeepChildsWithTag(this Transform transform, string tag)
        {
            return transform.Descendants().Where(child => child.CompareTag(tag)).Select(child => child.gameObject);
        }

        public static IEnumerable<Transform> GetChildsWithNamePrefix(this Transform transform, string prefix)
        {
            return transform.Descendants().Where(child => child.name.StartsWith(prefix));
        }

        /// <summary>The components T of the descendants tagged tag.</summary>
        public static IEnumerable<T> GetComponentsInChildsForObjectsWithTag<T>(this Transform transform, string tag) where T : Component
        {
            return transform.FindDeepChildsWithTag(tag).Select(child => child.GetComponent<T>()).Where(component => component != null);
        }

        /// <summary>Puts the object and all its descendants on the layer.</summary>
        public static void SetLayerRecursive(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (var child in transform.Descendants())
            {
                child.gameObject.layer = layer;
            }
        }

        /// <summary>Moves every sprite renderer of the object and its descendants to the sorting layer.</summary>
        public static void SetSpriteRenderersSortingLayer(this GameObject gameObject, int sortingLayerID)
        {
            foreach (var spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.sortingLayerID = sortingLayerID;
            }
        }

        /// <summary>The names from the scene root down to the object, joined by '/'.</summary>
        public static string GetScenePath(this Transform transform)
        {
            return transform.parent == null ? transform.name : transform.parent.GetScenePath() + "/" + transform.name;
        }

        public static string GetScenePath(this GameObject gameObject)
        {
            return gameObject.transform.GetScenePath();
        }

        private static IEnumerable<Transform> Descendants(this Transform transform)
        {
            var queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                foreach (Transform child in queue.Dequeue())
                {
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
