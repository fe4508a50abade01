namespace GalraLio.Shared.Utils
{
    /// <summary>Kind of wall piece on a border of the room's block grid.</summary>
    public enum BorderType
    {
        Full,
    }
}
