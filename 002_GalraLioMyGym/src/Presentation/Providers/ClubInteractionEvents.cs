using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Events of the club (rooms) presentation. Activation is told with the room's name.
    /// </summary>
    public delegate void RoomActivatedEvent(string roomName);

    public delegate void RoomDeactivatedEvent(string roomName);

    public delegate void RoomResizedEvent(string roomName, RoomCoordinates newSize);

    public delegate void FloorPointerClickEvent(PointerEventData pointerEventData, RoomType roomName);

    public delegate void FloorPointerDownEvent(PointerEventData pointerEventData, RoomType roomName);

    public delegate void FloorPointerUpEvent(PointerEventData pointerEventData, RoomType roomName);
}
