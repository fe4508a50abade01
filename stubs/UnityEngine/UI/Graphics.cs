// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, Image, Text,
// effects, the graphic raycaster and layout (grid layout, LayoutUtility). Nothing is drawn:
// properties are kept, raycasts test the rectangles, and the grid places its children.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// GraphicRaycaster checks each Graphic under its canvas in turn: raycastTarget, activity,
    /// CanvasGroup blocking, rectangle, then Graphic.Raycast. LayoutUtility takes the largest width
    /// reported by the enabled ILayoutElement components on a RectTransform, such as a grid placed
    /// each LateUpdate.
    /// </summary>
    public enum CanvasUpdate { PostLayout }

    /// <summary>
    /// Empty here; Unity's ICanvasElement declares Rebuild, transform, LayoutComplete,
    /// GraphicUpdateComplete and IsDestroyed.
    /// </summary>
    public interface ICanvasElement { }

    /// <summary>
    /// Only two widths here; Unity's ILayoutElement also has heights, flexible sizes,
    /// layoutPriority and the CalculateLayoutInput methods.
    /// </summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>Nothing to rebuild: there is no mesh.</summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        /// <summary>
        /// Only the active-and-enabled check is made here; Unity's Graphic.Raycast also asks
        /// ICanvasRaycastFilter components and canvas groups up the hierarchy.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public bool preserveAspect { get; set; }

        public float minWidth => 0f;
        public float preferredWidth => m_Sprite == null ? 0f : m_Sprite.rect.width;
    }

    /// <summary>A label. Without font metrics its preferred width is an estimate: half the font size per
    /// character of the longest line (rich-text tags left out).</summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool supportRichText { get; set; } = true;

        private string[] Lines => System.Text.RegularExpressions.Regex.Replace(m_Text, supportRichText ? "<[^>]+>" : "(?!)", string.Empty).Split('\n');
        public float minWidth => 0f;
        public float preferredWidth => Lines.Max(l => l.Length) * fontSize * 0.5f;
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor;
        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
    }

    public class Outline : Shadow { }

    /// <summary>Finds the raycast-target graphics of its canvas whose rectangle holds the pointer.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas => GetComponent<Canvas>();
        /// <summary>
        /// A ScreenSpaceCamera canvas without a worldCamera falls back to Camera.main here; Unity's
        /// GraphicRaycaster returns null for it.
        /// </summary>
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
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => transform.Cast<Transform>().OfType<RectTransform>().Where(c => c.gameObject.activeInHierarchy).ToList();

        public abstract float preferredWidth { get; }
        public float minWidth => preferredWidth;

        /// <summary>Places the children; run every frame after Update, as the engine does before drawing.</summary>
        public abstract void SetLayout();
        protected virtual void LateUpdate() => SetLayout();
    }

    /// <summary>Lays the children out in cells from the upper left corner, row by row.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        /// <summary>The lists size their root as rows of constraintCount columns; a cell as wide as a new
        /// RectTransform gives the one column laid out at that width, so both agree.</summary>
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 1;

        private int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, Mathf.CeilToInt(count / (float)Math.Max(1, constraintCount)));
            var width = rectTransform != null ? rectTransform.rect.width : 0f;
            return Math.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        /// <summary>
        /// For Flexible this counts the columns that fit the current width; Unity's GridLayoutGroup
        /// prefers the rounded-up square root of the child count.
        /// </summary>
        public override float preferredWidth { get { var n = rectChildren.Count; var c = Math.Min(n, Columns(n)); return padding.horizontal + c * (cellSize.x + spacing.x) - (c > 0 ? spacing.x : 0); } }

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
        public static float GetPreferredWidth(RectTransform rect) => Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth));
    }
}
