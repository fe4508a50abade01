/*
 * Holds the result of a placement check: an occupation state plus the floor and wall
 * occupation-map positions and their oriented sizes. Values are set only through the constructors.
 * Equals and the == and != operators compare the State alone.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Rooms
{
    public struct PlacementResult
    {
        public enum OccupationState
        {
            NoOccupation,
            Invalid,
            OccupiesFloor,
            OccupiesWall,
            OccupiesFloorAndWall
        }

        public OccupationState State { get; private set; }
        public RoomCoordinates OccupationMapPosition { get; private set; }
        public RoomCoordinates OccupationMapOrientedSize { get; private set; }
        public RoomCoordinates WallOccupationMapPosition { get; private set; }
        public RoomCoordinates WallOccupationMapOrientedSize { get; private set; }

        /// <summary>
        /// Only Invalid makes a result invalid; NoOccupation counts as valid even though it
        /// occupies nothing.
        /// </summary>
        public bool IsValid { get { return State != OccupationState.Invalid; } }
        /// <summary>
        /// True for the floor, wall and floor-and-wall states; false for NoOccupation and Invalid.
        /// </summary>
        public bool HasOccupation { get { return State == OccupationState.OccupiesFloor || State == OccupationState.OccupiesWall || State == OccupationState.OccupiesFloorAndWall; } }

        /// <summary>
        /// Meant for states without a footprint; every coordinate is left at its default.
        /// </summary>
        public PlacementResult(OccupationState state)
        {
            State = state;
            OccupationMapPosition = default(RoomCoordinates);
            OccupationMapOrientedSize = default(RoomCoordinates);
            WallOccupationMapPosition = default(RoomCoordinates);
            WallOccupationMapOrientedSize = default(RoomCoordinates);
        }

        public PlacementResult(OccupationState state, RoomCoordinates occupationMapPosition, RoomCoordinates occupationMapOrientedSize, RoomCoordinates wallOccupationMapPosition, RoomCoordinates wallOccupationMapOrientedSize)
        {
            State = state;
            OccupationMapPosition = occupationMapPosition;
            OccupationMapOrientedSize = occupationMapOrientedSize;
            WallOccupationMapPosition = wallOccupationMapPosition;
            WallOccupationMapOrientedSize = wallOccupationMapOrientedSize;
        }

        public override bool Equals([CanBeNull]object obj)
        {
            // Null or any other type returns false; otherwise the check defers to ==, so only
            // State is compared.
            if (!(obj is PlacementResult)) return false;
            return (PlacementResult)obj == this;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode() ^ OccupationMapPosition.GetHashCode() ^ OccupationMapOrientedSize.GetHashCode() ^ WallOccupationMapPosition.GetHashCode() ^ WallOccupationMapOrientedSize.GetHashCode();
        }

        /// <summary>
        /// Positions and sizes are ignored, so two OccupiesFloor results at different cells count
        /// as equal.
        /// </summary>
        public static bool operator ==(PlacementResult p1, PlacementResult p2)
        {
            return p1.State == p2.State;
        }

        public static bool operator !=(PlacementResult p1, PlacementResult p2)
        {
            return p1.State != p2.State;
        }
    }
}
