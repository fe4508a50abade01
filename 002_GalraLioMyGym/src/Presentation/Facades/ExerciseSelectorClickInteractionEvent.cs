/*
 * Carries a pointer event, the equipment actor view it concerns and a tier value as an interaction
 * event payload.
 */
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.View.Actors;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class ExerciseSelectorClickInteractionEvent : IInteractionEvent<IEquipmentActor>
    {
        public PointerEventData EventData { get; }
        public IEquipmentActor View { get; set; }
        public int Tier { get; set; }
    }
}
