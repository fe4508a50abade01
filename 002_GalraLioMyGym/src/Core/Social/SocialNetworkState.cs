namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// Where a social network stands: not yet initialized (the default), logged out, logging in and
    /// syncing with the server, logged in to the network only, or logged in and linked to the profile.
    /// </summary>
    public enum SocialNetworkState
    {
        Unitialized,
        LoggedOut,
        Syncing,
        LoggedIn,
        LoggedInAndSynced,
    }
}
