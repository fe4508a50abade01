namespace GalraLio.MyGym.View.UI.HUD
{
    /// <summary>
    /// What the HUD is showing; HUD elements keep the modes they appear in as flags.
    /// </summary>
    [System.Flags]
    public enum HUDMode
    {
        None = 0,
        Club = 1 << 0,
        SportClub = 1 << 1,
        JuiceBar = 1 << 2,
        JuiceCafe = 1 << 3,
        Editing = 1 << 4,
        Customize = 1 << 5,
        GymOverview = 1 << 6,
    }
}
