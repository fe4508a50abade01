using System;
using System.Collections.Generic;

namespace GalraLio
{
    public static class MathHelpers
    {
        /// <summary>
        /// A grid of sizeX by sizeY cells, each occupied or free. Rectangles are given by their
        /// lowest corner and size; cells outside the grid count as occupied and are never set.
        /// </summary>
        public class OccupationBitMap
        {
            private bool[,] cells;

            public OccupationBitMap(int sizeX, int sizeY)
            {
                cells = new bool[Math.Max(0, sizeX), Math.Max(0, sizeY)];
            }

            public int sizeX => cells.GetLength(0);

            public int sizeY => cells.GetLength(1);

            /// <summary>Changes the size, keeping the cells both sizes have.</summary>
            public void Resize(int newSizeX, int newSizeY)
            {
                var resized = new bool[Math.Max(0, newSizeX), Math.Max(0, newSizeY)];
                for (var x = 0; x < Math.Min(sizeX, resized.GetLength(0)); x++)
                for (var y = 0; y < Math.Min(sizeY, resized.GetLength(1)); y++)
                    resized[x, y] = cells[x, y];
                cells = resized;
            }

            /// <summary>Frees every cell.</summary>
            public void Reset()
            {
                Array.Clear(cells, 0, cells.Length);
            }

            public void Set(int x, int y, int width, int height, bool occupied)
            {
                for (var i = Math.Max(0, x); i < Math.Min(sizeX, x + width); i++)
                for (var j = Math.Max(0, y); j < Math.Min(sizeY, y + height); j++)
                    cells[i, j] = occupied;
            }

            public bool IsAnyOccupied(int x, int y, int width, int height)
            {
                for (var i = x; i < x + width; i++)
                for (var j = y; j < y + height; j++)
                    if (IsOccupied(i, j)) return true;
                return false;
            }

            public bool IsAllOccupied(int x, int y, int width, int height)
            {
                for (var i = x; i < x + width; i++)
                for (var j = y; j < y + height; j++)
                    if (!IsOccupied(i, j)) return false;
                return true;
            }

            private bool IsOccupied(int x, int y)
            {
                return x < 0 || y < 0 || x >= sizeX || y >= sizeY || cells[x, y];
            }
        }

        /// <summary>
        /// Offsets around a centre, nearest ring first: (0, 0), then the 8 cells at distance 1,
        /// and so on, within a rectangle sizeX wide and sizeY high centred on (0, 0)
        /// (|x| &lt;= sizeX / 2, |y| &lt;= sizeY / 2).
        /// </summary>
        public static class Spiral2DIterator
        {
            public struct Result
            {
                public int x;
                public int y;
            }

            public static IEnumerable<Result> Iterate(int sizeX, int sizeY)
            {
                int halfX = Math.Max(0, sizeX / 2), halfY = Math.Max(0, sizeY / 2);
                yield return new Result();
                for (var ring = 1; ring <= Math.Max(halfX, halfY); ring++)
                {
                    // Clockwise from the top-left corner of the ring: top, right, bottom, left side.
                    for (var x = -ring; x < ring; x++)
                        if (Inside(x, ring)) yield return new Result { x = x, y = ring };
                    for (var y = ring; y > -ring; y--)
                        if (Inside(ring, y)) yield return new Result { x = ring, y = y };
                    for (var x = ring; x > -ring; x--)
                        if (Inside(x, -ring)) yield return new Result { x = x, y = -ring };
                    for (var y = -ring; y < ring; y++)
                        if (Inside(-ring, y)) yield return new Result { x = -ring, y = y };
                }

                bool Inside(int x, int y) => Math.Abs(x) <= halfX && Math.Abs(y) <= halfY;
            }
        }

        public static class RandomSelector
        {
            /// <summary>
            /// Picks at most one entry for a time step of dt seconds, entry i with probability
            /// chancesPerSecond[i] * dt; returns its index, or -1 when none is picked.
            /// </summary>
            public static int SelectFromArray(float[] chancesPerSecond, float dt)
            {
                var roll = UnityEngine.Random.value;
                var sum = 0f;
                for (var i = 0; i < chancesPerSecond.Length; i++)
                {
                    sum += chancesPerSecond[i] * dt;
                    if (roll < sum) return i;
                }
                return -1;
            }
        }
    }
}
