using GalraLio.MyGym.Data.Room;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Dragging an equipment actor, told with its id.
    /// </summary>
    public class EquipmentActorDragEvent : UnityEvent<int, PointerEventData>
    {
    }

    /// <summary>
    /// An equipment actor was moved to a new valid placement.
    /// </summary>
    public delegate void EquipmentActorPlacementUpdated(int id, EquipmentPlacement placement);
}
