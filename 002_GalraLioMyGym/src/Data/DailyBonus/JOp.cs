namespace GalraLio.MyGym.Data.DailyBonus
{
    /// <summary>
    /// How a JMath value is computed from its Data arguments.
    /// </summary>
    public enum JOp
    {
        Data,
        Level,
        Random,
        Range,
        Lerp,
    }
}
