/*
 * Static event type that passes subscribers the name string of a room.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class RoomActivatedEvent : StaticEvent<RoomActivatedEvent.Delegate, string>
    {
        public delegate void Delegate(string roomName);
    }
}
