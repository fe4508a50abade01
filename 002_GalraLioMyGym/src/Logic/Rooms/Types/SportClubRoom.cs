/*
 * A sport club room with no overrides, so all its behaviour comes from the base Room.
 */
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class SportClubRoom : global::GalraLio.MyGym.Logic.Rooms.Room
    {
	    public SportClubRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
	    {
	    }
    }
}
