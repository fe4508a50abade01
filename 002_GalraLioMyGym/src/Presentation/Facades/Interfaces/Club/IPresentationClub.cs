/*
 * Declares what the rooms logic may ask of the club presenter: each room's setup data, room views
 * looked up by type or by name, a move to a named room with an optional completion callback, a
 * count of a room's zones by name prefix, a resize at a given expand level, and a style refresh.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.Club
{
    /// <summary>
    /// The club (rooms) presenter as the rooms logic sees it.
    /// </summary>
    public interface IPresentationClub : IPresenter<IRoomManager, IPresentationClub>
    {
        IEnumerable<IRoomSetupDataInfo> RoomsSetupDataInfo { get; }

        IRoomView GetRoom(RoomType type);
        IRoomView GetRoom(string roomName);
        bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null);
        int GetRoomZonesCount(string roomName, string zoneNamePrefix);
        void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate = false);
        void UpdateStyle();
    }
}
