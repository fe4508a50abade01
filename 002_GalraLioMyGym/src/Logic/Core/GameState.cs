namespace GalraLio.MyGym.Logic.Core
{
    /// <summary>
    /// The global state SwitchGameState moves the game through; saving and the pause reload only
    /// act in Game.
    /// </summary>
    public enum GameState
    {
        Startup,
        Loading,
        Game,
        Reloading,
    }
}
