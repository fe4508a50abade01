// Stand-in for the Unity engine (UnityEngine.CoreModule): the object model. Not the engine;
// it holds only what the game's code calls, so the game can run without Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private int instanceId = nextInstanceId++;
        internal bool destroyed;

        private string objectName;
        /// <summary>A component's name is its game object's, so renaming the object renames its components too.</summary>
        public string name
        {
            get => this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName;
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value; else objectName = value; }
        }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;
        internal void AssignNewId() { instanceId = nextInstanceId++; destroyed = false; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        /// <summary>
        /// The type is shown by its short name, as in "Player (Hero)", where Unity writes it with
        /// its namespace, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// A null original fails here with a NullReferenceException from the CloneObject call,
        /// where Unity throws an ArgumentException saying the object to instantiate is null.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)original.CloneObject(null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)original.CloneObject(parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)original.CloneObject(parent, new Placement { worldPositionStays = worldPositionStays });
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)original.CloneObject(null, new Placement { position = position, rotation = rotation });

        /// <summary>Where Instantiate puts a copied GameObject before its behaviours awake.</summary>
        internal struct Placement { public bool worldPositionStays; public Vector3? position; public Quaternion? rotation; }

        internal virtual Object CloneObject(Transform parent, Placement placement = default)
        {
            var clone = (Object)MemberwiseClone();
            clone.AssignNewId();
            clone.name = name + "(Clone)";
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(c => c && type.IsInstanceOfType(c)));
            }
            found.AddRange(ScriptableObject.Loaded.Where(s => s && type.IsInstanceOfType(s)));
            return found.ToArray();
        }
    }

    [Flags]
    public enum HideFlags { DontSaveInEditor = 1, NotEditable = 2, DontSaveInBuild = 4 }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> Loaded = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateUnawoken(type);
            so.Awaken();
            return so;
        }

        /// <summary>An instance whose Awake and OnEnable have not run yet (for filling it first).</summary>
        internal static ScriptableObject CreateUnawoken(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Loaded.Add(so);
            return so;
        }

        internal void Awaken() { PlayerLoop.Call(this, "Awake"); PlayerLoop.Call(this, "OnEnable"); }

        internal override Object CloneObject(Transform parent, Placement placement = default)
        {
            var clone = CreateUnawoken(GetType());
            Cloning.CopyFields(this, clone, null);
            clone.name = name + "(Clone)";
            clone.Awaken();
            return clone;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            PlayerLoop.Call(this, "OnDisable");
            PlayerLoop.Call(this, "OnDestroy");
            Loaded.Remove(this);
            base.DestroyNow();
        }
    }
}
