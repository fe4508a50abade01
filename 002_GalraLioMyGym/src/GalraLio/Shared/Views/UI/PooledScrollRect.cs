/*
 * A virtualised list built on a Unity ScrollRect. Awake clones the first DraggableItemWrapper
 * until there are wrappersCount slots. SetOptions, allowed once, sizes the content for every item
 * and binds the first slots in order. Each LateUpdate fades slots by their distance from this
 * object's origin. When items outnumber slots, it also moves slots that passed one edge to the
 * other end and rebinds them to the matching item, keeping sibling order equal to item order. The
 * ellipsis images mark items hidden beyond either end. Scrolling is only enabled with more than
 * three items, and wrappers switch it off during drags through EnableScroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.Shared.Views.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class PooledScrollRect : MonoBehaviour
    {
        public event Action ScrollChanged;
        [JetBrains.Annotations.EditorAssigned, SerializeField] private ScrollRect scrollRect;
        [JetBrains.Annotations.EditorAssigned, SerializeField] private RectTransform content;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private BaseDirection direction;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private Offset offsetType;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private Material disabledMaterial;
        /// <summary>
        /// Extra padding at each end of the content, in the same units as DraggableHeight.
        /// </summary>
        [JetBrains.Annotations.EditorAssigned, SerializeField] private int sideOffset;
        /// <summary>
        /// Total number of pooled slots, including the template already in the hierarchy.
        /// </summary>
        [JetBrains.Annotations.EditorAssigned, SerializeField] private int wrappersCount;
        public List<TypedDraggableOptions> AllItems;
        private Vector2 contentDefaultPosition;
        /// <summary>
        /// Arc radius handed to CircularOffsetStrategy whenever offsetType is not None.
        /// </summary>
        public float Radius;

        public Material DisabledMaterial => disabledMaterial;
        public bool EnableScroll
        {
            get { return scrollRect.enabled; }
            set
            {
                if (value)
                {
                    // Turning scrolling back on only takes effect with more than three items, the
                    // same threshold Init uses.
                    scrollRect.enabled = realCount > 3;
                }
                else
                {
                    scrollRect.enabled = false;

                }
            }
        }
        private List<DraggableItemWrapper> draggableItemWrappers = new List<DraggableItemWrapper>();
        /// <summary>
        /// Replaced by AllItems.Count in Init.
        /// </summary>
        private int realCount = 5;
        public float DraggableHeight = 120;
        public float Spacing = 40;
        public Image UpEllipsis;
        public Image DownEllipsis;
        /// <summary>
        /// Distances from this object's origin along the axis. Slots within MaxAlphaValueY are
        /// opaque and fade linearly to transparent at MinAlphaValueY.
        /// </summary>
        public int MinAlphaValueY = 300;
        public int MaxAlphaValueY = 280;
        private float height;
        public OffsetStrategy offsetStrategy;
        /// <summary>
        /// Items are laid out against this vector: downward for vertical lists and to the right
        /// otherwise.
        /// </summary>
        private Vector2 BaseDirectionVector => direction == BaseDirection.Vertical ? Vector2.up : Vector2.left;
        /// <summary>
        /// Degree bounds for starting a drag; ShouldStartDragPredicate explains how they apply.
        /// </summary>
        public int DraggablesMaxAngle = 20;
        public int DraggablesMinAngle = -60;
        private RectTransform contentRectTransform;
        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            scrollRect.onValueChanged.AddListener(ScrollIsMoving);
            // Content is found by name under Viewport, overriding any inspector value.
            content = (RectTransform)transform.Find("Viewport").Find("Content");
            contentDefaultPosition = content.anchoredPosition ;

            // The first wrapper found serves as the template; its clones share its parent, so they
            // follow it as siblings.
            var firstItem = GetComponentInChildren<DraggableItemWrapper>();
            draggableItemWrappers.Add(firstItem);

            for (int i = 0; i < wrappersCount - 1; i++)
            {
                draggableItemWrappers.Add(Instantiate(firstItem, firstItem.transform.parent));
            }
        }

        private void ScrollIsMoving(Vector2 arg0)
        {
            ScrollChanged?.Invoke();
        }

        private void SetStrategy()
        {
            if (offsetType == Offset.None)
            {
                offsetStrategy = new NoOffsetStrategy();
            }
            else
            {
                offsetStrategy = new CircularOffsetStrategy()
                {
                    RadiusPx = Radius
                };
            }
        }
        
        /// <summary>
        /// The default index 1.5 puts the point midway between the second and third items at the
        /// list's middle position.
        /// </summary>
        private void Init(float indexToLookAt = 1.5f)
        {
            SetStrategy();
            realCount = AllItems.Count;
            // Each item takes DraggableHeight plus Spacing, plus two Spacings and two sideOffsets
            // of end padding. For example, 5 items with the defaults 120 and 40 and a sideOffset
            // of 0 give 5·160 + 80 = 880.
            height = realCount * (DraggableHeight + Spacing) + Spacing * 2 + sideOffset * 2;
            contentRectTransform = content.GetComponent<RectTransform>();
            contentRectTransform.SetSizeWithCurrentAnchors(direction == BaseDirection.Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, height);
            // Resets the content's y scroll before the slots are placed.
            contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
            
            var i = 0;
            foreach (var draggableItemWrapper in draggableItemWrappers)
            {
                // Slots beyond the item count stay hidden, and i counts only the bound slots.
                draggableItemWrapper.gameObject.SetActive(realCount > i);
                if (realCount > i)
                {
                    draggableItemWrapper.RealNumber = i;
                    draggableItemWrapper.OffsetStrategy = offsetStrategy;
                    // Slot i sits at -(DraggableHeight + 3·Spacing)/2 - i·(DraggableHeight +
                    // Spacing) - sideOffset along the axis. With the defaults and a sideOffset of
                    // 0, slot 0 sits at -120 and slot 1 at -280.
                    draggableItemWrapper.GetComponent<RectTransform>().anchoredPosition =
                        BaseDirectionVector * (-(DraggableHeight + Spacing * 3) / 2f -
                                               i * (DraggableHeight + Spacing) - sideOffset);
                    draggableItemWrapper.SetOptions(AllItems[i]);
                    // Lets this list veto drags whose direction looks like scrolling.
                    draggableItemWrapper.GetComponentInChildren<UiDraggable>().ShouldStartDragPredicate = ShouldStartDragPredicate;
                    i++;
                }
            }

            // With three or fewer items the list stays still and both ellipses are hidden.
            scrollRect.enabled = realCount > 3;
            if (EnableScroll)
            {
                LookAtOption(indexToLookAt);
            }

            if (!EnableScroll)
            {
                (UpEllipsis).enabled = false;
                (DownEllipsis).enabled = false;
            }
        }

        /// <summary>
        /// Moves the content so the given, possibly fractional, item index sits at the list's
        /// middle position, keeping the content's offset across the axis.
        /// </summary>
        public void LookAtOption(float index)
        {
            var myItemHeight = DraggableHeight + Spacing;
            // Counts how many item heights the target lies from the middle index (realCount-1)/2.
            // For example, with 6 items and index 1.5, dist is 1 and the content moves one item
            // height against BaseDirectionVector.
            var dist = (realCount - 1) / 2f - index;
            var vectorNormal = new Vector2(BaseDirectionVector.y, -BaseDirectionVector.x);
            var offsetWhenLooking = (Vector2)Vector3.Project(contentRectTransform.anchoredPosition, vectorNormal);
            contentRectTransform.anchoredPosition = -BaseDirectionVector * dist * myItemHeight + offsetWhenLooking;
        }

        /// <summary>
        /// With scrolling on, a drag starts only near the cross axis. The angle from that axis is
        /// signed by the delta's y and must lie between DraggablesMinAngle and DraggablesMaxAngle.
        /// With the defaults on a vertical list, a drag 10° above right passes, 30° above fails,
        /// 45° below passes, and a drag straight left (180°) fails.
        /// </summary>
        private bool ShouldStartDragPredicate(UiDraggable draggable, Vector3 totalDeltaLocal)
        {
            if (!EnableScroll)
                return true;
            var baseDirection = direction == BaseDirection.Vertical ? Vector3.right : Vector3.up;
            var angle = Vector3.Angle(totalDeltaLocal.normalized, baseDirection) * Mathf.Sign(totalDeltaLocal.y);
            if(angle > DraggablesMaxAngle || angle < DraggablesMinAngle)
                return false;
            return true;
        }
        
        [UsedImplicitly]
        public void LateUpdate()
        {
            // An empty list has nothing to fade or recycle.
            if (realCount == 0)
                return;
            
            foreach (var draggableItemWrapper in draggableItemWrappers)
            {
                // Alpha is 1 within MaxAlphaValueY and falls linearly to 0 at MinAlphaValueY. For
                // example, with 300 and 280, a slot 290 away gives (290-280)/20 = 0.5, so its
                // alpha is 1 - 0.5 = 0.5.
                var positionY = Mathf.Min(Mathf.Abs(GetPositionRelativeToMe(draggableItemWrapper.transform)), MinAlphaValueY);

                positionY -= MaxAlphaValueY;
                positionY /= MinAlphaValueY - MaxAlphaValueY;
                positionY = Mathf.Clamp01(positionY);
                positionY = 1 - positionY;
                
                draggableItemWrapper.GetComponent<CanvasGroup>().alpha = positionY;
            }

            if (realCount > draggableItemWrappers.Count)
            {
                // The visible band is the larger of the slots' span plus one Spacing and twice
                // MinAlphaValueY. For example, 5 default slots give max(840, 600) = 840, so slots
                // more than 420 from the origin are recycled.
                var scrollValue = Mathf.Max(draggableItemWrappers.Count * (DraggableHeight + Spacing) + Spacing, MinAlphaValueY * 2);
                while (true)
                {
                    // The first sibling is the slot furthest along BaseDirectionVector. Once it is
                    // past half the band, it jumps a whole pool's length to the far end.
                    var child = content.GetChild(0);
                    if (GetPositionRelativeToMe(child) <= scrollValue / 2)
                        break;

                    var draggableItemWrapper = child.GetComponent<DraggableItemWrapper>();
                    // Stops at the end of the list so that RealNumber stays a valid AllItems
                    // index.
                    if(draggableItemWrapper.RealNumber + draggableItemWrappers.Count >= realCount)
                        break;
                    
                    draggableItemWrapper.RealNumber += draggableItemWrappers.Count;
                    draggableItemWrapper.GetComponent<RectTransform>().anchoredPosition += -BaseDirectionVector * draggableItemWrappers.Count * (DraggableHeight + Spacing);
                    draggableItemWrapper.SetOptions(AllItems[draggableItemWrapper.RealNumber]);
                    // Keeps sibling order equal to item order, so the next pass checks the new
                    // first slot.
                    child.SetAsLastSibling();
                }

                // The mirror case for scrolling the other way: the last slot wraps to the front
                // while items remain before it.
                while (true)
                {
                    var child = content.GetChild(content.childCount - 1);
                    if (GetPositionRelativeToMe(child) >= -scrollValue / 2)
                        break;

                    var draggableItemWrapper = child.GetComponent<DraggableItemWrapper>();
                    if(draggableItemWrapper.RealNumber - draggableItemWrappers.Count < 0)
                        break;
                    
                    draggableItemWrapper.RealNumber -= draggableItemWrappers.Count;
                    draggableItemWrapper.GetComponent<RectTransform>().anchoredPosition += BaseDirectionVector * draggableItemWrappers.Count * (DraggableHeight + Spacing);
                    draggableItemWrapper.SetOptions(AllItems[draggableItemWrapper.RealNumber]);
                    child.SetAsFirstSibling();
                }
            }

            // Shown while items come before the first slot or the first slot lies beyond the fade
            // distance.
            var firstChild = content.GetChild(0).GetComponent<DraggableItemWrapper>();
            if (firstChild.RealNumber > 0 || GetPositionRelativeToMe(firstChild.transform) > MinAlphaValueY)
            {
                UpEllipsis.enabled = true;
            }
            else
            {
                UpEllipsis.enabled = false;
            }
            // Clamped so that, with fewer items than slots, the check reads the slot bound to the
            // last item.
            var childNumber = Mathf.Min(content.childCount - 1, realCount - 1);
            var lastChild = content.GetChild(childNumber).GetComponent<DraggableItemWrapper>();
            if (lastChild.RealNumber < realCount - 1 || GetPositionRelativeToMe(lastChild.transform) < -MinAlphaValueY)
            {
                DownEllipsis.enabled = true;
            }
            else
            {
                DownEllipsis.enabled = false;
            }
        }

        /// <summary>
        /// Gives the signed distance of the transform's origin from this object's origin along
        /// BaseDirectionVector, in this object's local space. It is positive in the vector's
        /// direction.
        /// </summary>
        private float GetPositionRelativeToMe(Transform tr)
        {
            var posLocal = transform.InverseTransformPoint(tr.TransformPoint(Vector3.zero));
            var posLocalDirection = Vector3.Project(posLocal, BaseDirectionVector);
            return posLocalDirection.magnitude * Mathf.Sign(Vector2.Dot(posLocalDirection, BaseDirectionVector));
        }

        public void SetOptions(IEnumerable<TypedDraggableOptions> options)
        {
            // A non-null AllItems means Init has already run, so a second call is rejected.
            if (AllItems != null)
            {
                Debug.LogError("Pooled Scroll rect don't support reinint init in runtime - please, create another one");    
                return;
            }
            AllItems = options.ToList();
            Init(1.5f);
        }

        [UsedImplicitly]
        private void OnDrawGizmos()
        {
            // Rebuilt on every call so inspector changes show at once. The loop draws the offset
            // curve over ±MinAlphaValueY in 5-unit segments.
            SetStrategy();
            Gizmos.color = Color.red;
            for (int i = -MinAlphaValueY; i < MinAlphaValueY; i+= 5)
            {
                var dir = transform.TransformVector(BaseDirectionVector * i);
                var pos0 = transform.position + dir + transform.TransformVector(offsetStrategy.GetOffsetAt(i));
                var pos1 = transform.position + transform.TransformVector(BaseDirectionVector * (i + 5)) + transform.TransformVector(offsetStrategy.GetOffsetAt(i + 5));
                Gizmos.DrawLine(pos0, pos1);
            }
        }



        /// <summary>
        /// Rebinds every active slot to its current item without moving anything.
        /// </summary>
        public void RefreshVisible()
        {
            foreach (var draggableItemWrapper in draggableItemWrappers)
            {
                if (!draggableItemWrapper.gameObject.activeSelf)
                    continue;
                draggableItemWrapper.SetOptions(AllItems[draggableItemWrapper.RealNumber]);
            }
        }
    }
}
