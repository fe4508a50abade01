using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// Events of the rooms logic, told with the room type (the static events of the same names in
    /// Logic.Rooms.Events are a separate, global channel).
    /// </summary>
    public delegate void RoomActivatedEvent(RoomType roomName);

    public delegate void RoomDeactivatedEvent(RoomType roomName);

    public delegate void RoomsExpandAvailabilityUpdatedEvent();
}
