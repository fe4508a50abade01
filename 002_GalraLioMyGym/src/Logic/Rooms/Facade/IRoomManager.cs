using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// The rooms logic as the club presenter and the other logic components see it.
    /// </summary>
    public interface IRoomManager : ILogic<IRoomManager, IPresentationClub>
    {
        IEnumerable<Room> AllRooms { get; }
        Room ActiveRoom { get; }
        RoomCapacity RoomCapacity { get; }
        ISkipSettings UnlockOrExpandSkipSettings { get; }

        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event RoomsExpandAvailabilityUpdatedEvent onRoomsExpandAvailabilityUpdatedEvent;
        event Action<RoomType> OnRoomUnlockComplete;

        Room Get(RoomType type);
        Room Get<T>() where T : Room;
        IRoomView GetView(RoomType type);
        string GetRoomNameOfType(RoomType roomType);
        void ActivateRoom(RoomType type);
        void AllowRoomsActivation(bool allow);
        void DeactivateRoomRequest(RoomType roomName);
        void TryTransitTo(RoomType roomName);
        void StartQueuesFilling();
    }
}
