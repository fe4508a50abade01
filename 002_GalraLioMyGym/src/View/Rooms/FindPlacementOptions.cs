/*
 * Options for a placement search; None returns the all-default value, with no start position,
 * heading 0 and both flags false.
 */
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Rooms
{
    public struct FindPlacementOptions
    {
        public RoomCoordinates? StartingSearchPosition;
        public int InitialHeading;
        public bool NoRotate;
        public bool NoObjectsCollisions;

        public static FindPlacementOptions None
        {
            get { return new FindPlacementOptions(); }
        }
    }
}
