/*
 * Changes between two room layouts: coordinates of removed blocks, runtime data of added blocks,
 * and an animation flag.
 */
using GalraLio.MyGym.Rooms;
using System.Collections.Generic;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class RoomDiff
    {
        public List<RoomCoordinates> RemovedBlocks { get; } = new List<RoomCoordinates>();
        public List<BlockRuntimeData> AddedBlocks { get; } = new List<BlockRuntimeData>();
        public bool AnimationsEnabled { get; set; }
    }
}
