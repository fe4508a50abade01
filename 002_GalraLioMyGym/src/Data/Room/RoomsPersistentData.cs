/*
 * Saved data for every room, keyed by one string per room.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.Room
{
    public class RoomsPersistentData
    {
        public Dictionary<string, RoomData> roomsData;
    }
}
