/*
 * Serializable x and y pair for a block, exposed as RoomCoordinates through Coords.
 */
using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    [Serializable]
    public struct BlockSetupInfo
    {
        public RoomCoordinates Coords => new RoomCoordinates(x, y);

        public int x;
        public int y;
    }
}
