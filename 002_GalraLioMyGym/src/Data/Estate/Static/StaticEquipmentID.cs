/*
 * Value key for fixed equipment made of a room and a name; two keys are equal when both parts
 * match.
 */
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Estate.Static
{
    public struct StaticEquipmentID
    {
        public RoomType roomName;
        public string name;

        public StaticEquipmentID(RoomType roomName, string name)
        {
            this.roomName = roomName;
            this.name = name;
        }

        public override bool Equals(object obj)
        {
            return obj is StaticEquipmentID && (StaticEquipmentID) obj == this;
        }

        /// <summary>
        /// A null name throws here, so any id stored in a hashed collection needs a non-null name.
        /// </summary>
        public override int GetHashCode()
        {
            return roomName.GetHashCode() ^ name.GetHashCode();
        }

        public override string ToString()
        {
            return $"{roomName}: '{name}'";
        }

        /// <summary>
        /// Names are compared as ordinal strings, so case matters.
        /// </summary>
        public static bool operator ==(StaticEquipmentID p1, StaticEquipmentID p2)
        {
            return p1.roomName == p2.roomName && p1.name == p2.name;
        }

        public static bool operator !=(StaticEquipmentID p1, StaticEquipmentID p2)
        {
            return (p1.roomName != p2.roomName) || !(p1.name == p2.name);
        }
    }
}
