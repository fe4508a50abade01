namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// Quarter turns about the vertical axis: (int) rotation * 90 gives the angle in degrees.
    /// Borders facing North, East, South and West of a block get Deg0, Deg90, Deg180 and Deg270.
    /// </summary>
    public enum Rotation
    {
        Deg0,
        Deg90,
        Deg180,
        Deg270,
    }
}
