/*
 * Static event type that carries a room name string and an integer index to subscribers.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class FloorSetEvent : StaticEvent<FloorSetEvent.Delegate, string /*roomName*/, int /*idx */>
    {
        public delegate void Delegate(string roomName, int idx);
    }
}
