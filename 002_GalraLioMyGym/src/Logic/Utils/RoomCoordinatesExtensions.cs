using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Utils
{
    public static class RoomCoordinatesExtensions
    {
        /// <summary>
        /// The block's place in a room of the given size walked as a spiral: from (0, 0) along the
        /// border (x up, then y up, x down, y down) and on inwards ring by ring; -1 outside the room.
        /// Old saves numbered room blocks this way.
        /// </summary>
        public static int ToSpiralBlockIndex(this RoomCoordinates block, RoomCoordinates size)
        {
            int left = 0, bottom = 0, right = size.x - 1, top = size.y - 1, index = 0;
            while (left <= right && bottom <= top)
            {
                for (var x = left; x <= right; x++, index++)
                    if (block.x == x && block.y == bottom) return index;
                for (var y = bottom + 1; y <= top; y++, index++)
                    if (block.x == right && block.y == y) return index;
                if (bottom < top)
                    for (var x = right - 1; x >= left; x--, index++)
                        if (block.x == x && block.y == top) return index;
                if (left < right)
                    for (var y = top - 1; y > bottom; y--, index++)
                        if (block.x == left && block.y == y) return index;
                left++; bottom++; right--; top--;
            }
            return -1;
        }
    }
}
