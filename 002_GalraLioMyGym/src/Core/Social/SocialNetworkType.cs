namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// The social networks an account can be linked to; the server names them by these names.
    /// Error marks a record that belongs to none.
    /// </summary>
    public enum SocialNetworkType
    {
        Error = -1,
        Facebook,
        GooglePlay,
        GameCenter,
    }
}
