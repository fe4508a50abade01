namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
    /// <summary>
    /// Outcome of a skip attempt: the whole timer skipped, only part of it (a booster), or none.
    /// </summary>
    public enum SkipResult
    {
        Failed,
        Cancelled,
        Skipped,
        TimeReduced,
        GenericBooster,
    }
}
