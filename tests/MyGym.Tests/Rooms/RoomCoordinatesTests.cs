/*
 * Checks RoomCoordinates geometry. LineFrom yields cells starting at the origin and stepping
 * toward the target without including the target itself. GetNeighbour maps block sides to grid
 * offsets.
 */
using System.Linq;
using GalraLio.MyGym.Rooms;
using Xunit;

namespace MyGym.Tests.Rooms
{
    public class RoomCoordinatesTests
    {
        [Fact]
        public void LineFromWalksCellsTowardTheTarget()
        {
            // From (0,0) toward (4,1), the line must pass through both (1,0) and (1,1), so it
            // changes row as well as column on the way.
            var line = new RoomCoordinates(0, 0).LineFrom(new RoomCoordinates(4, 1)).ToList();

            Assert.Equal(new RoomCoordinates(0, 0), line.First());
            Assert.DoesNotContain(new RoomCoordinates(4, 1), line);
            Assert.Contains(new RoomCoordinates(1, 0), line);
            Assert.Contains(new RoomCoordinates(1, 1), line);
        }

        [Fact]
        public void NeighboursFollowTheBlockSides()
        {
            var cell = new RoomCoordinates(5, 5);
            // On this grid North is y - 1, East is x - 1, and SouthWest is one step up in both x
            // and y.
            Assert.Equal(new RoomCoordinates(5, 4), cell.GetNeighbour(BlockSide.North));
            Assert.Equal(new RoomCoordinates(6, 6), cell.GetNeighbour(BlockSide.SouthWest));
            Assert.Equal(new RoomCoordinates(4, 5), cell.GetNeighbour(BlockSide.East));
        }
    }
}
