using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// A UI element that can be tapped or dragged onto an IUiDragGoal. A press released without a
    /// drag is a tap. A drag starts once the pointer moves, if the element can be dragged and
    /// ShouldStartDragPredicate (when set) agrees with the movement so far; while dragging, the
    /// goal under the pointer is reported, and on release DragOver tells the goal it was dropped
    /// on (null for none). With AnimateSelf the element follows the pointer and returns after.
    /// </summary>
    public class UiDraggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public event Action Tapped;
        public event Action<bool> TouchUp;
        public event Action DragStarted;
        public event Action<IUiDragGoal> DragOver;

        public bool AnimateSelf { get; set; } = true;
        public bool CanBeDragged { get; set; } = true;
        public bool IsDragging { get; private set; }
        public Func<UiDraggable, Vector3, bool> ShouldStartDragPredicate { get; set; }

        private Vector3 totalDelta;
        private Vector3 startLocalPosition;
        private bool pressed;

        protected virtual void Awake()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            pressed = true;
            totalDelta = Vector3.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!pressed)
                return;
            totalDelta += (Vector3) eventData.delta;
            if (!IsDragging)
            {
                if (!CanBeDragged || (ShouldStartDragPredicate != null && !ShouldStartDragPredicate(this, totalDelta)))
                    return;
                IsDragging = true;
                startLocalPosition = transform.localPosition;
                DragStarted?.Invoke();
            }
            if (AnimateSelf)
                transform.position = new Vector3(eventData.position.x, eventData.position.y, transform.position.z);
            OnMovingTo(eventData.position, GoalUnder(eventData));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!pressed)
                return;
            pressed = false;
            if (!IsDragging)
            {
                Tapped?.Invoke();
                TouchUp?.Invoke(false);
                return;
            }
            IsDragging = false;
            var goal = GoalUnder(eventData);
            if (AnimateSelf)
                transform.localPosition = startLocalPosition;
            DragOver?.Invoke(goal);
            TouchUp?.Invoke(true);
        }

        /// <summary>Called for every pointer move of a drag with the goal under the pointer, if any.</summary>
        protected virtual void OnMovingTo(Vector3 point, IUiDragGoal goal)
        {
        }

        public virtual void ClearSubs()
        {
            Tapped = null;
            TouchUp = null;
            DragStarted = null;
            DragOver = null;
        }

        private IUiDragGoal GoalUnder(PointerEventData eventData)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
                return null;
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(eventData, hits);
            foreach (var hit in hits)
            {
                if (hit.gameObject == null || hit.gameObject.transform.IsChildOf(transform))
                    continue;
                var goal = hit.gameObject.GetComponentInParent<IUiDragGoal>();
                if (goal != null)
                    return goal;
            }
            return null;
        }
    }
}
