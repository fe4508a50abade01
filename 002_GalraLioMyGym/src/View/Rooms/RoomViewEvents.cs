using System;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Requests a room view sends to the club presenter, each with the room's type.
    /// </summary>
    public delegate bool TransitionToRoomCheckRequest(RoomType roomName);

    /// <summary>
    /// desiredExpandStage is -1 for unlocking the room itself.
    /// </summary>
    public delegate void RoomUnlockRequest(RoomType roomName, int desiredExpandStage);

    public delegate bool PrepareToExpandRequest(RoomType roomName);

    public delegate void StartExpandRequest(RoomType roomName, int blockIndex);

    public delegate void ActivateRoomRequest(RoomType roomName);

    public delegate void DeactivateRoomRequest(RoomType roomName);

    public delegate void OnCannotExpandEvent(RoomType roomName, CannotExpandReason reason, Action onConfirm);
}
