/*
 * Destination that targets a grid cell in a room. It also holds an optional heading whose
 * fractional degrees are dropped. Both constructors pass a distance multiplier to the shared
 * Destination base, and the single-argument form uses 0 and heading 0.
 */
using System;

namespace GalraLio.MyGym.Rooms
{
    [Serializable]
    public class CoordinatesDestination : Destination
    {
        public virtual RoomCoordinates Coordinates { get; }
        
        public virtual float Heading { get; }

        public CoordinatesDestination(RoomCoordinates coordinates) : base(0f)
        {
            Coordinates = coordinates;
        }
        
        public CoordinatesDestination(RoomCoordinates coordinates, float headingDegrees, 
            float distanceMultiplier = 0f) : base(distanceMultiplier) {
            Coordinates = coordinates;
            // The cast truncates toward zero, so 89.7 is stored as 89 and -45.5 as -45.
            Heading = (int)headingDegrees;
        }

        public override string ToString()
        {
            return $"Coords: [{Coordinates}]:{Heading}";
        }
    }
}
