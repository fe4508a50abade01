/*
 * A base draggable for list slots. It raises UiDraggable movement as a Dragging event carrying the
 * goal and point, and it leaves Init and Disable empty for subclasses.
 */
using System;
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class TypedDraggable : UiDraggable
    {
        public event Action<IUiDragGoal, Vector3> Dragging;
        public Material DisabledMaterial { get; set; }

        public virtual void Disable(Material material)
        {
            
        }

        protected override void OnMovingTo(Vector3 point, IUiDragGoal goal)
        {
                Dragging?.Invoke(goal, point);
        }

        public override void ClearSubs()
        {
            base.ClearSubs();
            // Drops this class's own subscribers as well as the base ones.
            Dragging = null;
        }

        public virtual void Init(TypedDraggableOptions options)
        {

        }
    }
}
