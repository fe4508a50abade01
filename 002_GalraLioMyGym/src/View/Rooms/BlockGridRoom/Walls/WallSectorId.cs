/*
 * Identifies a wall sector by number, block, rotation and border type.
 */
using System;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using Rotation = GalraLio.Shared.Utils.Rotation;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public struct WallSectorId
    {
        public int Number { get; set; }
        public RoomCoordinates RoomBlock { get; set; }
        public Rotation Rotation { get; set; }
        public BorderType Type { get; set; }

        public int SerializedValue()
        {
            // Packs type into bits 0-2, rotation into bits 3-4 and number from bit 5 up, leaving
            // out the block: type 1, rotation 2 and number 3 give 113.
            return (int)Type | ((int)Rotation << 3) | (Number << 5);
        }

        public override string ToString()
        {
            return $"{Type}/{Rotation} at {RoomBlock}";
        }
    }
}
