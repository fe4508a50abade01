using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// Ids of the rooms code looks up by name.
    /// </summary>
    public static class ID
    {
        public const RoomType SportClub = RoomType.SportClub;
    }
}
