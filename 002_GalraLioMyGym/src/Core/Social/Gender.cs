namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// A player's gender as social data gives it; Undefined when the data carries none.
    /// </summary>
    public enum Gender
    {
        Undefined,
        Male,
        Female,
    }
}
