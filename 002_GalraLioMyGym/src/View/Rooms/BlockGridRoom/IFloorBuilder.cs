using System.Collections.Generic;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    /// <summary>
    /// Paints the floor tiles of a block grid room: painted tiles are staged until Commit hands
    /// them over, or Revert puts the old tiles back.
    /// </summary>
    public interface IFloorBuilder
    {
        RoomCoordinates SelectedTile { get; }

        void Select(RoomCoordinates tile);
        void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate = false);
        List<FloorPaintStep> Commit();
        void Revert();
        void Reset();
    }
}
