/*
 * Links a wall object to the border sector it was built for.
 */
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class WallPart : MonoBehaviour
    {
        public BorderSector Sector { get; set; }
    }
}
