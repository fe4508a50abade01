/*
 * Destination that targets a named zone, optionally narrowed to a room type that can be changed
 * later. Its distance multiplier defaults to 1, and the zone name alone is shown in its text form.
 */
using System;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Rooms
{
    [Serializable]
    public class ZoneDestination : Destination
    {
        public virtual string ZoneName { get; }

        public virtual RoomType? RoomName { get; set; }
        
        public ZoneDestination(string zoneName, RoomType? roomName = null,
            float distanceMultiplier = 1) : base(distanceMultiplier) {
            ZoneName = zoneName;
            RoomName = roomName;
        }
        
        private float heading;

        public override string ToString()
        {
            return $"Zone: [{ZoneName}]";
        }
    }
}
