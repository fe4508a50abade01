// Stand-in for the Unity engine: Rect, Bounds, Plane, Ray, integer vectors and AnimationCurve as
// plain values; physics (Physics, colliders, rigidbodies) exists but nothing collides: a raycast
// hits only the box colliders of active objects (the wall sectors the gym's walls are painted on).
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public static Rect zero => new Rect(0, 0, 0, 0);
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
        public Vector2 center { get => new Vector2(x + width / 2f, y + height / 2f); set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        /// <summary>
        /// With a negative width or height, the min and max getters here give the smaller and
        /// larger edge, unlike Unity, which returns x and x + width as they stand; Contains follows
        /// these getters.
        /// </summary>
        public float xMin { get => Math.Min(x, x + width); set { var m = xMax; x = value; width = m - x; } }
        public float yMin { get => Math.Min(y, y + height); set { var m = yMax; y = value; height = m - y; } }
        public float xMax { get => Math.Max(x, x + width); set => width = value - x; }
        public float yMax { get => Math.Max(y, y + height); set => height = value - y; }
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Equals(Rect o) => x == o.x && y == o.y && width == o.width && height == o.height;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
    }

    public struct Ray
    {
        private Vector3 directionValue;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; directionValue = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => directionValue; set => directionValue = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + directionValue * distance;
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
        public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0f;

        /// <summary>Distance along the ray to the plane; false when the ray is parallel or points away.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            var a = Vector3.Dot(ray.direction, normal);
            var b = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(a, 0f)) { enter = 0f; return false; }
            enter = b / a;
            return enter > 0f;
        }
    }

    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x, y;
        public bool Equals(Vector2Int o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is Vector2Int v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x}, {y})";
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>A curve through keyframes, evaluated as cubic Hermite segments from the keys'
    /// tangents, held at the end values outside the keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => (Keyframe[])m_Curve.Clone(); set => m_Curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            var last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            var dt = k1.time - k0.time;
            var t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent
                 + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }

    /// <summary>There is no physics world: a ray hits only the enabled box colliders of active objects on the
    /// layers of the mask, nearest first.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
        /// <summary>
        /// Hits are sorted nearest first and their normal is never set, so it stays the zero
        /// vector, unlike Unity, which fills in the surface normal and returns RaycastAll hits in
        /// no defined order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) =>
            Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => (collider: c, point: HitPoint(c, ray))).Where(h => h.point.HasValue)
                .Select(h => new RaycastHit { collider = h.collider, point = h.point.Value, distance = (h.point.Value - ray.origin).magnitude })
                .Where(h => h.distance <= maxDistance).OrderBy(h => h.distance).ToArray();

        /// <summary>Where the ray enters the box (in the collider's own space, between the slabs of each axis).</summary>
        private static Vector3? HitPoint(BoxCollider box, Ray ray)
        {
            var t = box.transform;
            var origin = t.InverseTransformPoint(ray.origin);
            var direction = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
            // Because near starts at 0, a ray that begins inside a box hits it at its own origin
            // with distance 0, unlike Unity, which does not report colliders that contain the
            // ray's origin.
            float near = 0, far = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                float min = box.center[axis] - box.size[axis] * 0.5f, max = box.center[axis] + box.size[axis] * 0.5f;
                if (Mathf.Abs(direction[axis]) < 1e-8f)
                {
                    if (origin[axis] < min || origin[axis] > max) return null;
                    continue;
                }
                float t1 = (min - origin[axis]) / direction[axis], t2 = (max - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? t.TransformPoint(origin + direction * near) : (Vector3?)null;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { public Vector2 offset { get; set; } }
}
