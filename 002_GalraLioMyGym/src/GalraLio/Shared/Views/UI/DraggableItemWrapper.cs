/*
 * A pooled slot inside a PooledScrollRect that shows one item through its child TypedDraggable.
 * The slot turns the parent's scrolling off when that draggable starts a drag and back on at
 * DragOver. In every late update while no drag is active, it places the draggable at the local
 * position the shared offset strategy gives for the slot's scrolled y. SetOptions rebinds the slot
 * to another options object. It relies on Awake having found the parent list, and it detaches the
 * options it held before.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class DraggableItemWrapper : MonoBehaviour
    {
        /// <summary>
        /// Index into the parent's AllItems that this slot currently shows. PooledScrollRect shifts
        /// it by the pool size when it recycles the slot.
        /// </summary>
        public int RealNumber;
        public RectTransform Content;
        public OffsetStrategy OffsetStrategy { get; set; }
        public float Radius { get; set; }

        private Transform wrappedObject;
        private TypedDraggable draggable;
        private TypedDraggableOptions options;

        private PooledScrollRect pooledScrollRect;
        [UsedImplicitly]
        public void Awake()
        {
            pooledScrollRect = GetComponentInParent<PooledScrollRect>();
        }

        public void Start()
        {
            draggable = GetComponentInChildren<TypedDraggable>();
            wrappedObject = draggable.transform;
            draggable.DragStarted += TurnOffScroll;
            draggable.DragOver += TurnOnScroll;
        }

        private void TurnOnScroll(IUiDragGoal uiDragGoal)
        {
            pooledScrollRect.EnableScroll = true;
        }

        private void TurnOffScroll()
        {
            pooledScrollRect.EnableScroll = false;
        }

        public void LateUpdate()
        {
            if (!draggable || draggable.IsDragging)
                return;
            // The slot's y after the content's scroll is added, passed to the strategy as myY.
            var offset = Content.anchoredPosition.y + transform.localPosition.y;
            wrappedObject.localPosition = OffsetStrategy.GetOffsetAt(offset);
        }

        public void SetOptions(TypedDraggableOptions options)
        {
            // Clears the old options' back-reference so that only the currently bound options
            // point at this draggable.
            if(this.options != null)
                this.options.Draggable = null;
            this.options = options;
            // Looked up here as well as in Start, so binding works whether or not Start has run
            // yet.
            draggable = GetComponentInChildren<TypedDraggable>();
            draggable.AnimateSelf = options.AnimateSelf;
            draggable.DisabledMaterial = pooledScrollRect.DisabledMaterial;
            draggable.Init(options);
            // Dragging needs both flags; a disabled item cannot be dragged even if its options
            // allow it.
            draggable.CanBeDragged = options.Enabled && options.CanBeDraggged;
            
            this.options.Draggable = draggable;
        }
    }
}
