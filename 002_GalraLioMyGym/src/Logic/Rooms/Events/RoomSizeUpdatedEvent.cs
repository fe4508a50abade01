/*
 * Static event type that hands subscribers the Room whose size was updated.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class RoomSizeUpdatedEvent : StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>
    {
        public delegate void Delegate(Room room);
    }
}
