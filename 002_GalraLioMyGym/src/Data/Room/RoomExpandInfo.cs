/*
 * One CSV row describing a room expansion, looked up by a key of expand level and room name.
 * Columns are bound by their CSVName headers. CreateCost builds a payable cost from the coin
 * column and four resource columns.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Room
{
    public class RoomExpandInfo
    {
        /// <summary>
        /// Value key. Equality compares both the level and the room name, and ToString prints them
        /// as level:name.
        /// </summary>
        public struct Key
        {
            [CSVName("Expand Level")]
            public int expandLevel;
            [CSVName("Room Name")]
            public string roomName;

            public Key(int expandLevel, string roomName)
            {
                this.expandLevel = expandLevel;
                this.roomName = roomName;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Key))
                {
                    return false;
                }

                return (Key)obj == this;
            }

            public override string ToString()
            {
                return string.Format("{0}:{1}", expandLevel, roomName);
            }

            /// <summary>
            /// Combines both fields with XOR so that equal keys hash alike. roomName must not be
            /// null here.
            /// </summary>
            public override int GetHashCode()
            {
                return expandLevel.GetHashCode() ^ roomName.GetHashCode();
            }

            public static bool operator ==(Key p1, Key p2)
            {
                return p1.expandLevel == p2.expandLevel && p1.roomName == p2.roomName;
            }

            public static bool operator !=(Key p1, Key p2)
            {
                return p1.expandLevel != p2.expandLevel || p1.roomName != p2.roomName;
            }
        }

        [CSVName("Cost")]
        public int cost;
        [CSVName("Resource1")]
        public int resource1;
        [CSVName("Resource2")]
        public int resource2;
        [CSVName("Resource3")]
        public int resource3;
        [CSVName("Resource4")]
        public int resource4;
        [CSVName("Add Style")]
        public int addStyle;
        [CSVName("Duration")]
        public TimeSpan duration;
        [CSVName("Unlock Level")]
        public int unlockLevel;

        public static Key CreateKey(int expandLevel, string roomName)
        {
            return new Key(expandLevel, roomName);
        }

        /// <summary>
        /// The four resource columns map in order to Brick, Cement, Ruler and Drill, and only
        /// positive amounts are added. For example, Cost 500, Resource1 3 and Resource3 0 give 500
        /// coins plus 3 Brick.
        /// </summary>
        public Cost CreateCost()
        {
            Cost cost = new Cost(Cost.CostType.ResourcesAndCoins, this.cost, 0);

            if (resource1 > 0)
            {
                cost.resources.Add(Storable.OfType<Brick>(), resource1);
            }

            if (resource2 > 0)
            {
                cost.resources.Add(Storable.OfType<Cement>(), resource2);
            }

            if (resource3 > 0)
            {
                cost.resources.Add(Storable.OfType<Ruler>(), resource3);
            }

            if (resource4 > 0)
            {
                cost.resources.Add(Storable.OfType<Drill>(), resource4);
            }

            return cost;
        }
    }
}
