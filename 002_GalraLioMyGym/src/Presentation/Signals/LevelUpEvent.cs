namespace GalraLio.MyGym.Presentation.Signals
{
    /// <summary>
    /// The player reached a new level (told by the player profile presenter).
    /// </summary>
    public delegate void LevelUpEvent(int level);
}
