using System.Collections.Generic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// Finds the outer walls of a block grid: every open block gets a Full wall on each of its
    /// North, East, South and West sides whose neighbour (RoomCoordinates.GetNeighbour) is closed
    /// or outside the grid.
    /// </summary>
    public class BorderBuilder
    {
        private static readonly BlockSide[] Sides = { BlockSide.North, BlockSide.East, BlockSide.South, BlockSide.West };

        /// <summary>open[x, y] tells whether the block at column x, row y is open.</summary>
        public List<BorderSector> Create(bool[,] open)
        {
            var borders = new List<BorderSector>();
            for (var x = 0; x < open.GetLength(0); x++)
            for (var y = 0; y < open.GetLength(1); y++)
            {
                if (!open[x, y]) continue;
                foreach (var side in Sides)
                {
                    var neighbour = new RoomCoordinates(x, y).GetNeighbour(side);
                    var inside = neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x < open.GetLength(0) && neighbour.y < open.GetLength(1);
                    if (!inside || !open[neighbour.x, neighbour.y])
                        borders.Add(new BorderSector(BorderType.Full, (Rotation) ((int) side / 2), new GridPosition(x, y)));
                }
            }
            return borders;
        }
    }
}
