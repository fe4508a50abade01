namespace GalraLio.MyGym.Logic.Core
{
    /// <summary>
    /// Why the gym is being loaded: a usual start or reload, a long pause, entering a friend's gym
    /// or coming back from one.
    /// </summary>
    public enum LoadReason
    {
        General,
        Pause,
        Friend,
        AfterFriend,
    }
}
