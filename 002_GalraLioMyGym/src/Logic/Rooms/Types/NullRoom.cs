/*
 * A room that reports no size, a zero extent, expand and unlock levels of -1, no cost and no
 * skippable, and refuses every unlock or expand request. Exists returns false, so the RoomCapacity
 * methods that check Exists give 0 for it.
 */
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class NullRoom: Room
    {
        public override int SizeInCells { get { return 0; } }
        public override int GetSizeInCellsAtExpandLevel(int expandLevel)
        {
            return 0;
        }

        public override RoomCoordinates CurrentSize { get { return RoomCoordinates.Zero; } }

        public override bool TryExpandRequest( int coordinates)
        {
            return false;
        }

        public override int GetNextExpandLevel() { return -1; }
        public override int GetExpandUnlockLevel(int expandStage)
        {
            return -1;
        }
        public override Cost GetExpandCost()
        {
            return null;
        }

        public override int ExpandLevel { get { return -1; } }

        public override bool TryUnlockRequest()
        {
            return false;
        }

        public override ISkippable Skippable
        {
            get { return null; }
        }


        public override bool Exists
        {
            get { return false; }
        }
    }
}
