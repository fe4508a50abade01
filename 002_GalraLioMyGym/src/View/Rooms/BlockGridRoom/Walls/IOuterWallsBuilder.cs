using System.Collections.Generic;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    /// <summary>
    /// Builds the outer walls of a block grid room and paints their sectors: painted sectors are
    /// staged until Commit hands them over, or Revert puts the old sprites back.
    /// </summary>
    public interface IOuterWallsBuilder
    {
        List<WallSector> Sectors { get; }
        WallSector SelectedSector { get; }

        void BuildWalls(Transform root, List<BlockRuntimeData> blocks, bool animate);
        void Select(WallSector sector);
        void Deselect();
        void Paint(WallSector sector, Identifiable<Sprite> sprite, bool animate, bool addToStage);
        List<WallPaintStep> Commit();
        void Revert();
    }
}
