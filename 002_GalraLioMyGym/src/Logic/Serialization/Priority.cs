namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Load order of an IPersistent: a higher value is loaded earlier (LogicGuard sorts the
    /// persistents by descending priority).
    /// </summary>
    public enum Priority
    {
        Low,
        Simple,
        High,
        HigestPriority,
    }
}
