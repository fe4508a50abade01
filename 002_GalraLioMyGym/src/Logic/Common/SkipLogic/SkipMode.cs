namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
    /// <summary>
    /// How a running timer can be skipped right now.
    /// </summary>
    public enum SkipMode
    {
        None,
        Disabled,
        CostOrFree,
        Advertisement,
        Full,
    }
}
