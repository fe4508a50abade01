using System;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// What one row of a pooled list shows and how its draggable behaves. Setting Draggable ties
    /// the options to that draggable's tap and drag events (and unties the previous one).
    /// </summary>
    public class TypedDraggableOptions
    {
        private TypedDraggable draggable;

        public bool AnimateSelf { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool CanBeDraggged { get; set; } = true;
        public bool IsNew { get; set; }

        /// <summary>Loads the row's picture (the row shows a placeholder until it arrives).</summary>
        public Func<Task<Sprite>> Sprite { get; set; }

        /// <summary>Called when a row shows these options, to mark the item as seen.</summary>
        public Action OnItemSeen { get; set; }

        public TypedDraggable Draggable
        {
            get { return draggable; }
            set
            {
                if (draggable != null)
                {
                    draggable.Tapped -= UiDraggableOnTapped;
                    draggable.TouchUp -= UiDraggableOnTouchUp;
                    draggable.Dragging -= UiDraggableOnDragging;
                    draggable.DragOver -= UiDraggableOnDragOver;
                    draggable.DragStarted -= UiDraggableOnDragStarted;
                }
                draggable = value;
                if (draggable != null)
                {
                    draggable.Tapped += UiDraggableOnTapped;
                    draggable.TouchUp += UiDraggableOnTouchUp;
                    draggable.Dragging += UiDraggableOnDragging;
                    draggable.DragOver += UiDraggableOnDragOver;
                    draggable.DragStarted += UiDraggableOnDragStarted;
                }
            }
        }

        protected virtual void UiDraggableOnTapped()
        {
        }

        protected virtual void UiDraggableOnTouchUp(bool isDragging)
        {
        }

        protected virtual void UiDraggableOnDragging(IUiDragGoal uiDragGoal, Vector3 point)
        {
        }

        protected virtual void UiDraggableOnDragOver(IUiDragGoal uiDragGoal)
        {
        }

        protected virtual void UiDraggableOnDragStarted()
        {
        }
    }
}
