namespace GalraLio.MyGym.Utils.Global
{
    /// <summary>
    /// The game's own player-preferences store. No code in this tree reads it yet: the only user
    /// (ContactSupportCommand) names it in an alias it does not use.
    /// </summary>
    public static class BeltatorPlayerPrefs
    {
    }
}
