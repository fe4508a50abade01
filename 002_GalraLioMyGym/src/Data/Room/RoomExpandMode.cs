namespace GalraLio.MyGym.Data.Room
{
    /// <summary>
    /// How a room grows: by unlocking cells of a block grid, along a line, or not at all.
    /// </summary>
    public enum RoomExpandMode
    {
        Fixed,
        Linear,
        BlockGrid,
    }
}
