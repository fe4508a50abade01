using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The club (rooms) presenter as other presenters and views see it: the room views, the active
    /// room and moving between rooms.
    /// </summary>
    public interface IClubInteractionProvider
    {
        IDictionary<string, IRoomView> rooms { get; }
        string activeRoomName { get; }
        IRoomView activeRoom { get; }

        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event FloorPointerClickEvent onFloorPointerClick;

        IRoomView GetRoom(RoomType type);
        IRoomView GetRoom(string roomName);
        IRoomView GetRoomOfType(RoomType roomType);
        bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null);
        void AllowRoomsActivation(bool allow);
    }
}
