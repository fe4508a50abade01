/*
 * Event object carrying pointer event data and the equipment actor it concerns, for interaction
 * handling typed on IEquipmentActor.
 */
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.View.Actors;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class EquipmentClickedInteractionEvent : IInteractionEvent<IEquipmentActor>
    {
        #region Properties

        public PointerEventData EventData { get; }

        public IEquipmentActor View { get; set; }

        #endregion
    }
}
