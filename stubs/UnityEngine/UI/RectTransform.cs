// Stand-in for the Unity engine's UI-side core types (UnityEngine namespace): RectTransform,
// RectTransformUtility, Canvas, CanvasGroup, CanvasRenderer, Sprite, Font, TextAnchor and RectOffset.
// Nothing is drawn; rectangles are computed from anchors, pivot and the parent's rectangle.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A Transform with a rectangle. localPosition is the stored value; anchoredPosition is
    /// derived from it and the anchors' reference point inside the parent's rectangle. Changing anchors,
    /// pivot or size keeps the anchoredPosition of this and of every RectTransform below it, so their
    /// localPosition follows, as in the engine.</summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f), pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinValue; set { if (value != anchorMinValue) Change(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get => anchorMaxValue; set { if (value != anchorMaxValue) Change(() => anchorMaxValue = value); } }
        public Vector2 sizeDelta { get => sizeDeltaValue; set { if (value != sizeDeltaValue) Change(() => sizeDeltaValue = value); } }
        public Vector2 pivot { get => pivotValue; set { if (value != pivotValue) Change(() => pivotValue = value); } }

        private void Change(Action apply)
        {
            var kept = gameObject == null ? new[] { this } : gameObject.GetComponentsInChildren<RectTransform>(true);
            var anchored = kept.Select(r => r.anchoredPosition).ToArray();
            apply();
            for (int i = 0; i < kept.Length; i++) kept[i].anchoredPosition = anchored[i];
        }

        private Rect ParentRect => parent is RectTransform p ? p.rect : Rect.zero;

        /// <summary>The rectangle in local space (origin at the pivot).</summary>
        public Rect rect
        {
            get
            {
                var p = ParentRect;
                var size = new Vector2(p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform)) return Vector2.zero;
                var p = ParentRect;
                var a = new Vector2(Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                return new Vector2(p.x + p.width * a.x, p.y + p.height * a.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set { var r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentRect;
            var s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size - p.width * (anchorMax.x - anchorMin.x);
            else s.y = size - p.height * (anchorMax.y - anchorMin.y);
            sizeDelta = s;
        }

        /// <summary>Fills corners with the rectangle's world corners: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point's ray meets the rectangle's plane (no camera: screen space overlay).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null) return true;
            var ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out var enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
    }

    public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

    /// <summary>A root canvas that is not in world space covers the screen, centred on it in pixels.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        private void Awake() => Place();
        private void LateUpdate() => Place();

        private void Place()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
            var s = scaleFactor > 0 ? scaleFactor : 1f;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.rotation = Quaternion.identity;
            rt.localScale = Vector3.one * s;
        }
    }

    /// <summary>Alpha, interactable and blocksRaycasts combine down the hierarchy unless ignoreParentGroups is set.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        public void SetAlpha(float value) { }
    }

    public enum SpriteAlignment { Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom }

    /// <summary>A rectangle of a texture. pivot is in pixels from the rectangle's bottom-left corner.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>pivot is given normalized (0..1 of the rectangle), as callers pass it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : string.Empty,
            };
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
        public Font() { }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top;
        public RectOffset() { }
        public int horizontal => left + right;
    }
}
