namespace GalraLio.Shared.Utils
{
    /// <summary>How a floor builder applies painted tiles; Instant sets them at once.</summary>
    public enum FloorBuilderModeType
    {
        Instant,
    }
}
