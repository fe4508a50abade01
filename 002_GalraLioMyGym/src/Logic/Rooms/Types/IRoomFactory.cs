using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    /// <summary>
    /// Makes the logic room for a room's setup and saved data.
    /// </summary>
    public interface IRoomFactory
    {
        Room CreateRoom(IRoomSetupDataInfo rsdi, RoomData data);
    }
}
