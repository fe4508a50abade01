/*
 * Static event type that passes subscribers a RoomType value, although its delegate parameter is
 * called roomName.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class RoomDeactivatedEvent : StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>
    {
        public delegate void Delegate(RoomType roomName);
    }
}
