/*
 * Position and facing of a piece of equipment in a room. The heading 0 to 3 maps to a yaw in
 * 90-degree steps, and GetHeadingFromDegrees maps the four right angles back. GetShiftRotated
 * turns a local offset by that yaw. Equality, hashing and the == operators all compare both
 * position and heading, so placements can serve as dictionary keys. Invalid carries
 * RoomCoordinates.InvalidPosition, which IsValid reports as not valid.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct EquipmentPlacement
    {
        [JsonProperty]
        public RoomCoordinates Position { get; private set; }

        [JsonProperty]
        public int Heading { get; private set; }

        /// <summary>
        /// Invert swaps headings 1 and 3 (90 and 270 degrees) and leaves 0 and 2 unchanged. For
        /// example, Heading 1 inverted gives 270.
        /// </summary>
        public int GetHeadingDegrees(bool invert)
        {
            if (invert)
            {
                if(Heading == 1)
                {
                    return GetHeadingDegrees(3);
                }
                else if(Heading == 3)
                {
                    return GetHeadingDegrees(1);
                }
            }

            return GetHeadingDegrees(Heading);
        }

        /// <summary>
        /// Headings outside 0 to 3 give 0 degrees. Angles outside the four right angles give
        /// heading 0, which is 180 degrees, so the two fallbacks do not round-trip.
        /// </summary>
        public static int GetHeadingDegrees(int heading)
        {
            switch (heading)
            {
                case 0: return 180;
                case 1: return 90;
                case 2: return 0;
                case 3: return 270;
                default: return 0;
            }
        }

        public static int GetHeadingFromDegrees(int degrees)
        {
            switch (degrees)
            {
                case 0: return 2;
                case 90: return 1;
                case 180: return 0;
                case 270: return 3;
                default: return 0;
            }
        }

        public static EquipmentPlacement Invalid { get { return new EquipmentPlacement(RoomCoordinates.InvalidPosition, 0); } }

        public bool IsValid()
        {
            return Position.IsValid;
        }

        public EquipmentPlacement(RoomCoordinates position, int heading = 0)
        {
            Position = position;

            // % 4 turns 5 into 1, but a negative heading stays negative (-1 % 4 is -1), and
            // GetHeadingDegrees maps it to 0 degrees.
            Heading = heading % 4;
        }

        public EquipmentPlacement(int x, int y, int heading)
        {
            Position = new RoomCoordinates(x, y);

            Heading = heading % 4;
        }

        public EquipmentPlacement(int x, int y)
        {
            Position = new RoomCoordinates(x, y);
            Heading = 0;
        }
        
        public Vector3 GetShiftRotated(Vector3 shift)
        {
            return GetShiftRotated(shift, Heading);
        }
        
        /// <summary>
        /// Rotates the offset about the Y axis by the heading's yaw. For example, heading 1 (90
        /// degrees) turns (0, 0, 1) into (1, 0, 0). A zero shift returns at once.
        /// </summary>
        public static Vector3 GetShiftRotated(Vector3 shift, int heading)
        {
            if (shift == Vector3.zero)
            {
                return Vector3.zero;
            }

            return Quaternion.Euler(0, GetHeadingDegrees(heading), 0) * shift;
        }
        
        /// <summary>
        /// Any object that is not an EquipmentPlacement is unequal. Otherwise the comparison defers
        /// to ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EquipmentPlacement))
            {
                return false;
            }

            return (EquipmentPlacement)obj == this;
        }

        /// <summary>
        /// XOR of both parts. Placements that are equal under == share both values, so their hashes
        /// match.
        /// </summary>
        public override int GetHashCode()
        {
            return Position.GetHashCode() ^ Heading.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Position, Heading);
        }

        public static bool operator ==(EquipmentPlacement p1, EquipmentPlacement p2)
        {
            return p1.Position == p2.Position && p1.Heading == p2.Heading;
        }

        public static bool operator !=(EquipmentPlacement p1, EquipmentPlacement p2)
        {
            return p1.Position != p2.Position || p1.Heading != p2.Heading;
        }
    }
}
