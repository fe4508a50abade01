namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// The eight neighbours of a cell, clockwise from North; callers walk them by index.
    /// </summary>
    public enum BlockSide
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
