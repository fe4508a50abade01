/*
 * Json form of one room block: its coordinates, row-major floor tile ids, default wall id, and
 * wall ids keyed by serialized wall sector.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
    [JsonObject]
    public class RoomBlockSave
    {
        public RoomCoordinates coordinates;
        public int[] floorTiles;
        public int defaultWall;
        public IDictionary<int, int> walls;

    }
}
