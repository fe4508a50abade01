// Stand-in for the Unity engine: GameObject, Component, Transform and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;
        internal int sceneHandle = SceneManagement.SceneManager.CreationHandle;
        private bool isPrefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            All.Add(this);
            transform = new Transform();
            Attach(transform);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag and CompareTag is a plain string comparison, unlike
        /// Unity, where assigning or comparing a tag that is not defined in the project's tag list
        /// is an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>For the start program: a GameObject kept out of every scene like a prefab asset. It and
        /// its children are never active in the hierarchy, so their behaviours never run and searches
        /// skip them; Instantiate makes live copies. Parent children to it before adding behaviours.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { isPrefab = true, sceneHandle = 0 };
        public bool isStatic { get; set; }

        private void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.gameObject = this; t.name = name;
                t.TakePlaceOf(transform);
                components[components.IndexOf(transform)] = t;
                transform = t;
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) PlayerLoop.OnAdded(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => c && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => c && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            Collect(this, type, includeInactive, result);
            return result.ToArray();
        }
        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform) Collect(child.gameObject, type, includeInactive, result);
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        /// <summary>
        /// The includeInactive argument is ignored and every object up to the root is searched
        /// whatever its active state, unlike Unity, which skips components on inactive objects
        /// unless includeInactive is true; GetComponentInParent inherits this.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy) PlayerLoop.OnActiveChanged(this, activeInHierarchy);
        }

        public bool CompareTag(string otherTag) => tag == otherTag;

        /// <summary>
        /// With a slash, only the root before the first slash must be active; the child found under
        /// it by Transform.Find is returned even when inactive, unlike Unity, whose Find returns
        /// only active objects.
        /// </summary>
        public static GameObject Find(string name) =>
            name.Contains('/') ? All.Where(g => g && g.activeInHierarchy && g.transform.parent == null)
                    .Select(g => g.transform.Find(name.Substring(name.IndexOf('/') + 1)) is Transform t && g.name == name.Substring(0, name.IndexOf('/')) ? t.gameObject : null)
                    .FirstOrDefault(g => g != null)
                : All.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>
        /// Gives only a GameObject named after the type with a bare Transform, unlike Unity, which
        /// also adds a mesh, a renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Cast<Transform>().ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) c.DestroyNow();
            transform.SetParent(null);
            All.Remove(this);
            destroyed = true;
        }

        internal override Object CloneObject(Transform parent, Placement placement = default) => CloneWith(parent, new Dictionary<Object, Object>(), placement);

        /// <summary>Copies this object, its children and their components; map receives original-to-copy pairs.</summary>
        internal GameObject CloneWith(Transform parent, Dictionary<Object, Object> map, Placement placement)
        {
            var clone = CloneTree(map);
            clone.name = name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, placement.worldPositionStays);
            if (placement.position.HasValue) clone.transform.position = placement.position.Value;
            if (placement.rotation.HasValue) clone.transform.rotation = placement.rotation.Value;
            foreach (var pair in map) if (pair.Key is Component c) Cloning.CopyFields(c, pair.Value, map);
            foreach (var pair in map.ToArray()) if (pair.Value is Behaviour b) PlayerLoop.OnAdded(b);
            return clone;
        }

        private GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { tag = tag, layer = layer, activeSelfValue = activeSelfValue, isStatic = isStatic };
            if (transform.GetType() != typeof(Transform)) clone.AddComponent(transform.GetType());
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            map[this] = clone;
            map[transform] = clone.transform;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform)
                child.gameObject.CloneTree(map).transform.SetParent(clone.transform, false);
            return clone;
        }
    }

    /// <summary>
    /// Only World is declared here; Unity also has Self.
    /// </summary>
    public enum Space { World }
    public enum PrimitiveType { Cube }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        internal override Object CloneObject(Transform parent, Placement placement = default)
        {
            var map = new Dictionary<Object, Object>();
            gameObject.CloneWith(parent, map, placement);
            return map[this];
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour b) PlayerLoop.OnDestroyed(b);
            gameObject?.components.Remove(this);
            destroyed = true;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set { if (enabledValue == value) return; enabledValue = value; PlayerLoop.OnEnabledChanged(this); }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;

        private Vector3 localPositionValue, localScaleValue = Vector3.one;
        private Quaternion localRotationValue = Quaternion.identity;
        public Vector3 localPosition { get => localPositionValue; set { localPositionValue = value; hasChanged = true; } }
        public Quaternion localRotation { get => localRotationValue; set { localRotationValue = value; hasChanged = true; } }
        public Vector3 localScale { get => localScaleValue; set { localScaleValue = value; hasChanged = true; } }
        /// <summary>Set whenever the local position, rotation or scale is assigned; the game clears it.</summary>
        public bool hasChanged { get; set; } = true;

        /// <summary>Takes the place of another transform of the same object (adding a RectTransform replaces the Transform).</summary>
        internal void TakePlaceOf(Transform old)
        {
            localPositionValue = old.localPositionValue; localRotationValue = old.localRotationValue; localScaleValue = old.localScaleValue;
            foreach (var child in old.children.ToArray()) { child.parentValue = this; children.Add(child); }
            old.children.Clear();
            parentValue = old.parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(old)] = this;
            old.parentValue = null;
        }

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// A root transform always gives 0 here, unlike Unity, which gives its index among the root
        /// objects of its scene.
        /// </summary>
        public int GetSiblingIndex() => parentValue?.children.IndexOf(this) ?? 0;
        public void SetSiblingIndex(int index) { if (parentValue == null) return; parentValue.children.Remove(this); parentValue.children.Insert(Math.Min(index, parentValue.children.Count), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position; var worldRot = rotation;
            var wasActive = gameObject.activeInHierarchy;
            if (p == null && parentValue != null) gameObject.sceneHandle = root.gameObject.sceneHandle;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = world; rotation = worldRot; }
            if (wasActive != gameObject.activeInHierarchy) PlayerLoop.OnActiveChanged(gameObject, !wasActive);
        }

        public Transform Find(string n)
        {
            var parts = n.Split('/');
            Transform t = this;
            foreach (var part in parts)
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);
        /// <summary>The game turns only in world space.</summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutine(this, routine);
        public void StopAllCoroutines() => PlayerLoop.StopAllCoroutines(this);
        public void Invoke(string methodName, float time) => PlayerLoop.Invoke(this, methodName, time);
    }
}
