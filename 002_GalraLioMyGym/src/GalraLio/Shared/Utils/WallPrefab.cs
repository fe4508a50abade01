using System;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;

namespace GalraLio.Shared.Utils
{
    /// <summary>The wall piece built for borders of one type (set up in the room view).</summary>
    [Serializable]
    public struct WallPrefab
    {
        public BorderType border;
        public WallPart prefab;
    }
}
