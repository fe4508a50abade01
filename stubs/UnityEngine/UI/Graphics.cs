// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, Image, RawImage, Text,
// effects, the graphic raycaster and layout (grid layout, LayoutUtility). Nothing is drawn:
// properties are kept, raycasts test the rectangles, and the grid places its children.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
    }

    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>Nothing to rebuild: there is no mesh.</summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }

        public float minWidth => 0f;
        public float minHeight => 0f;
        public float preferredWidth => m_Sprite == null ? 0f : m_Sprite.rect.width;
        public float preferredHeight => m_Sprite == null ? 0f : m_Sprite.rect.height;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    /// <summary>A label. Without font metrics its preferred size is an estimate: half the font size per
    /// character of the longest line (rich-text tags left out) and one line height per line.</summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1f;

        private string[] Lines => System.Text.RegularExpressions.Regex.Replace(m_Text, supportRichText ? "<[^>]+>" : "(?!)", string.Empty).Split('\n');
        public float minWidth => 0f;
        public float minHeight => 0f;
        public float preferredWidth => Lines.Max(l => l.Length) * fontSize * 0.5f;
        public float preferredHeight => Lines.Length * fontSize * lineSpacing;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
        public bool useGraphicAlpha { get; set; } = true;
    }

    public class Outline : Shadow { }

    /// <summary>Finds the raycast-target graphics of its canvas whose rectangle holds the pointer.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;
        private Canvas canvas => GetComponent<Canvas>();
        public override Camera eventCamera => canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera ?? Camera.main;
        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : int.MinValue;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (canvas == null) return;
            var cam = eventCamera;
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                var rt = g.rectTransform;
                if (!g.raycastTarget || !g.IsActive() || rt == null || !BlocksRaycasts(g.transform)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, cam) || !g.Raycast(eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, index = resultAppendList.Count,
                    distance = cam == null ? 0f : Vector3.Distance(cam.transform.position, rt.position),
                    sortingLayer = 0, sortingOrder = canvas.sortingOrder, worldPosition = rt.position, screenPosition = eventData.position,
                });
            }
        }

        internal static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    if (!group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get; set; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => transform.Cast<Transform>().OfType<RectTransform>().Where(c => c.gameObject.activeInHierarchy).ToList();

        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }
        public float minWidth => preferredWidth;
        public float minHeight => preferredHeight;

        /// <summary>Places the children; run every frame after Update, as the engine does before drawing.</summary>
        public abstract void SetLayout();
        protected virtual void LateUpdate() => SetLayout();
    }

    /// <summary>Lays the children out in cells from the upper left corner, row by row.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        private int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, Mathf.CeilToInt(count / (float)Math.Max(1, constraintCount)));
            var width = rectTransform != null ? rectTransform.rect.width : 0f;
            return Math.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        public override float preferredWidth { get { var n = rectChildren.Count; var c = Math.Min(n, Columns(n)); return padding.horizontal + c * (cellSize.x + spacing.x) - (c > 0 ? spacing.x : 0); } }
        public override float preferredHeight { get { var n = rectChildren.Count; var r = Mathf.CeilToInt(n / (float)Columns(n)); return padding.vertical + r * (cellSize.y + spacing.y) - (r > 0 ? spacing.y : 0); } }

        public override void SetLayout()
        {
            var children = rectChildren;
            var columns = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                int col = i % columns, row = i / columns;
                c.anchorMin = c.anchorMax = new Vector2(0f, 1f);
                c.sizeDelta = cellSize;
                c.anchoredPosition = new Vector2(padding.left + col * (cellSize.x + spacing.x) + c.pivot.x * cellSize.x,
                    -(padding.top + row * (cellSize.y + spacing.y) + (1f - c.pivot.y) * cellSize.y));
            }
        }
    }

    public static class LayoutUtility
    {
        private static float Get(RectTransform rect, Func<ILayoutElement, float> value) =>
            rect == null ? 0f : rect.GetComponents<ILayoutElement>().Where(e => !(e is Behaviour b) || b.isActiveAndEnabled).Select(value).DefaultIfEmpty(0f).Max();
        public static float GetMinWidth(RectTransform rect) => Get(rect, e => e.minWidth);
        public static float GetMinHeight(RectTransform rect) => Get(rect, e => e.minHeight);
        public static float GetPreferredWidth(RectTransform rect) => Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth));
        public static float GetPreferredHeight(RectTransform rect) => Math.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight));
    }
}
