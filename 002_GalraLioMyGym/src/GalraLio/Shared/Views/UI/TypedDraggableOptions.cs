/*
 * Typed options that turn the base option callbacks into events carrying Thing, the item shown.
 * Every event starts with an empty handler, so raising it needs no null check.
 */
using System;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class TypedDraggableOptions<T> : TypedDraggableOptions
    {
        /// <summary>
        /// The item the slot displays; InteriorDraggable casts the options to read it as an
        /// InteriorShopItem.
        /// </summary>
        public T Thing { get; set; }
        public event Action<T> Tapped = a => { };
        public event Action<T> TouchUp = a => { };
        public event Action<IUiDragGoal, T, Vector3> Dragging = (a, b, c) => { };
        public event Action<T, IUiDragGoal> DragOver = (a, b) => { };
        public event Action<T> DragStarted = a => { };

        protected override void UiDraggableOnTapped()
        {
            base.UiDraggableOnTapped();
            Tapped(Thing);
        }

        protected override void UiDraggableOnTouchUp(bool isDragging)
        {
            // TouchUp fires only when the touch ended a drag; plain taps go through Tapped.
            if(isDragging)
                TouchUp(Thing);
        }

        protected override void UiDraggableOnDragging(IUiDragGoal uiDragGoal, Vector3 point)
        {
            Dragging(uiDragGoal, Thing, point);
        }

        protected override void UiDraggableOnDragOver(IUiDragGoal uiDragGoal)
        {
            DragOver(Thing, uiDragGoal);
        }

        protected override void UiDraggableOnDragStarted()
        {
            DragStarted(Thing);
        }
    }
}
