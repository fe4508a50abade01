namespace GalraLio.MyGym.Logic.Core
{
    /// <summary>
    /// MainGame is the player's own gym, DemoLevel a friend's gym opened for a visit. HUD elements
    /// keep the modes they show in as flags, under the names Main and Room. A tutorial matches the
    /// mode by its name, MainGame or DemoLevel, which flags formatting would give as Main or Room.
    /// </summary>
    public enum GameMode
    {
        MainGame = 1,
        DemoLevel = 2,
        Main = MainGame,
        Room = DemoLevel,
    }
}
