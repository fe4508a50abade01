namespace GalraLio.Shared.Views.UI
{
    /// <summary>The axis a pooled scroll list scrolls along.</summary>
    public enum BaseDirection
    {
        Vertical,
        Horizontal,
    }

    /// <summary>How the rows of a pooled scroll list are shifted sideways: not at all, or onto an arc.</summary>
    public enum Offset
    {
        None,
        Circular,
    }
}
