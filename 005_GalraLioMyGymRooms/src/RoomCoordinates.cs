/*
 * Integer grid coordinates used both as cell positions and as footprint sizes inside a room. Sizes
 * are swapped for odd headings. Clamping and bounds checks test whether a footprint anchored at a
 * position fits within the room size. LineFrom walks the cells crossed by a straight segment.
 * Positions can be packed into one int and unpacked again, and value equality backs use as
 * dictionary keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Rooms
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct RoomCoordinates : IEquatable<RoomCoordinates>
    {
        [JsonProperty]
        public int x;
        [JsonProperty]
        public int y;

        /// <summary>
        /// Zero is a valid position but not a valid size, because IsValidSize needs both axes to be
        /// at least 1.
        /// </summary>
        public bool IsValid => x >= 0 && y >= 0;

        public bool IsValidSize => x > 0 && y > 0;

        public static RoomCoordinates Zero => new RoomCoordinates(0, 0);
        public static RoomCoordinates One => new RoomCoordinates(1, 1);
        public static RoomCoordinates InvalidPosition => new RoomCoordinates(-1, -1);

        public RoomCoordinates SizeRotated => new RoomCoordinates(y, x);

        public RoomCoordinates(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Any negative input gives InvalidPosition. Otherwise the cast truncates, so (2.9, 0.4)
        /// becomes (2, 0) rather than rounding to the nearest cell.
        /// </summary>
        public static RoomCoordinates Round(float x, float y)
        {
            if (x < 0 || y < 0)
            {
                return InvalidPosition;
            }

            return new RoomCoordinates((int)x, (int)y);
        }

        /// <summary>
        /// An odd heading swaps the axes, so (3,2) at heading 1 or 3 becomes (2,3). Heading -1 also
        /// swaps, because -1 % 2 is -1.
        /// </summary>
        public RoomCoordinates GetOrientedSize(int heading)
        {
            return heading % 2 == 0 ? this : SizeRotated;
        }

        public int GetSquare()
        {
            return x * y;
        }

        /// <summary>
        /// Euclidean distance, for example (0,0) to (3,4) gives 5.
        /// </summary>
        public static float Distance(RoomCoordinates coords1, RoomCoordinates coords2)
        {
            int dx = coords2.x - coords1.x;
            int dy = coords2.y - coords1.y;
            return Mathf.Sqrt((float)(dx * dx) + (float)(dy * dy));
        }

        public static RoomCoordinates GetOrientedSize(RoomCoordinates coordinates, int heading)
        {
            return coordinates.GetOrientedSize(heading);
        }

        public static RoomCoordinates operator +(RoomCoordinates coords1, RoomCoordinates coords2)
        {
            return new RoomCoordinates(coords1.x + coords2.x, coords1.y + coords2.y);
        }

        public static RoomCoordinates operator -(RoomCoordinates coords1, RoomCoordinates coords2)
        {
            return new RoomCoordinates(coords1.x - coords2.x, coords1.y - coords2.y);
        }

        public static RoomCoordinates operator *(RoomCoordinates coords1, int coef)
        {
            return new RoomCoordinates(coords1.x * coef, coords1.y * coef);
        }

        /// <summary>
        /// Diagonal cells and the cell itself both count as neighbours.
        /// </summary>
        public bool IsNeighbourTo(RoomCoordinates other)
        {
            return Math.Abs(other.x - x) <= 1 && Math.Abs(other.y - y) <= 1;
        }

        /// <summary>
        /// Yields only this cell when other is adjacent. Otherwise it steps one cell at a time
        /// along the longer axis from this toward other, stopping before other, so other itself is
        /// never yielded. At each step it finds where the segment crosses the minor axis and yields
        /// the ceiling cell, plus the floor cell when the two differ. For example, (0,0) to (4,2)
        /// yields (0,0), (1,1), (1,0), (2,1), (3,2), (3,1).
        /// </summary>
        public IEnumerable<RoomCoordinates> LineFrom(RoomCoordinates other)
        {
            RoomCoordinates current = this;
            if (current.IsNeighbourTo(other))
            {
                yield return current;
                yield break;
            }

            int dx = other.x - current.x;
            int dy = other.y - current.y;
            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                int x = current.x;
                int signX = (int) Mathf.Sign(dx);
                while (x != other.x)
                {
                    // The divisor cannot be zero here, because the x distance exceeds the y
                    // distance.
                    float crosY = (float)((current.y - other.y) * (x - other.x)) / (current.x - other.x) + other.y;
                    int yUp = Mathf.CeilToInt(crosY);
                    int yDown = Mathf.FloorToInt(crosY);
                    yield return new RoomCoordinates(x, yUp);
                    if (yDown != yUp)
                    {
                        yield return new RoomCoordinates(x, yDown);
                    }
                    x += signX;
                }
            }
            else
            {
                int y = current.y;
                int signY = (int) Mathf.Sign(dy);
                while (y != other.y)
                {
                    // The divisor is nonzero because cells that are not neighbours, where x
                    // distance does not exceed y distance, must be at least 2 apart in y.
                    float crossX = (float)((current.x - other.x) * (y - other.y)) / (current.y - other.y) + other.x;
                    int xUp = Mathf.CeilToInt(crossX);
                    int xDown = Mathf.FloorToInt(crossX);
                    yield return new RoomCoordinates(xUp, y);
                    if (xDown != xUp)
                    {
                        yield return new RoomCoordinates(xDown, y);
                    }
                    y += signY;
                }
            }
        }

        /// <summary>
        /// North lowers y and East lowers x. Diagonals combine the two offsets. Any other side
        /// value returns the cell unchanged.
        /// </summary>
        public RoomCoordinates GetNeighbour(BlockSide side)
        {
            switch (side)
            {
                case BlockSide.North: return new RoomCoordinates(x, y - 1);
                case BlockSide.NorthEast: return new RoomCoordinates(x - 1, y - 1);
                case BlockSide.East: return new RoomCoordinates(x - 1, y);
                case BlockSide.SouthEast: return new RoomCoordinates(x - 1, y + 1);
                case BlockSide.South: return new RoomCoordinates(x, y + 1);
                case BlockSide.SouthWest: return new RoomCoordinates(x + 1, y + 1);
                case BlockSide.West: return new RoomCoordinates(x + 1, y);
                case BlockSide.NorthWest: return new RoomCoordinates(x + 1, y - 1);
                default: return this;
            }
        }

        /// <summary>
        /// Moves the anchor so a footprint of orientedSize stays inside the room. For example,
        /// position (9,-1) with size (3,2) in room (10,8) becomes (7,0). If the footprint is wider
        /// than the room, Max forces that axis to 0.
        /// </summary>
        public RoomCoordinates ClampToContraints(RoomCoordinates orientedSize, RoomCoordinates roomSize)
        {
            return new RoomCoordinates(Math.Max(0, Math.Min(roomSize.x - orientedSize.x, x)),
                Math.Max(0, Math.Min(roomSize.y - orientedSize.y, y)));
        }

        /// <summary>
        /// True when the whole footprint anchored here lies inside the room, with the far edge
        /// allowed to touch the room size.
        /// </summary>
        public bool IsInConstraints(RoomCoordinates orientedSize, RoomCoordinates roomSize)
        {
            return x >= 0 && y >= 0 && x + orientedSize.x <= roomSize.x && y + orientedSize.y <= roomSize.y;
        }

        /// <summary>
        /// Checks a single cell, so the valid indices are 0 to size minus 1 on each axis.
        /// </summary>
        public bool IsInConstraints(RoomCoordinates roomSize)
        {
            return x >= 0 && y >= 0 && x <= roomSize.x - 1 && y <= roomSize.y - 1;
        }
        
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            
            return obj is RoomCoordinates && Equals((RoomCoordinates) obj);
        }

        public override string ToString()
        {
            return $"{x}:{y}";
        }

        public bool Equals(RoomCoordinates other)
        {
            return x == other.x && y == other.y;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying x by a prime before the XOR keeps (a,b) and (b,a) from always
                // hashing alike. The unchecked block lets the multiplication wrap instead of
                // throwing.
                var prime = 397;
                var result = x;
                result = (result * prime) ^ y;
                return result;
            }
        }
        
        public static bool operator==(RoomCoordinates p1, RoomCoordinates p2)
        {
            return p1.x == p2.x && p1.y == p2.y;
        }

        public static bool operator!=(RoomCoordinates p1, RoomCoordinates p2)
        {
            return p1.x != p2.x || p1.y != p2.y;
        }

        /// <summary>
        /// Packs (12,34) as 12034. FromInt only restores the same pair when y stays within 0 to 999
        /// and x is not negative, since larger y values carry into x.
        /// </summary>
        public int ToInt()
        {
            return x * 1000 + y;
        }

        public static RoomCoordinates FromInt(int val)
        {
            return new RoomCoordinates(val / 1000, val % 1000);
        }
    }
}
