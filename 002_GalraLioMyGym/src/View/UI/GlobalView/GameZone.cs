namespace GalraLio.MyGym.View.UI.GlobalView
{
    /// <summary>
    /// Zones of the city map; each has its own sign and its own zone provider, bound by this name.
    /// </summary>
    public enum GameZone
    {
        Gym,
        JuiceBar,
        SportAgency,
        SportClub,
        Storage,
        HQ,
        FootballField,
        TennisField,
        BeachVolleyball,
        MailBox,
    }
}
