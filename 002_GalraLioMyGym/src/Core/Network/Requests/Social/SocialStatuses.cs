namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public enum GetFriendsStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotExists = 2,
    }

    public enum SendFriendsStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        Conflict = 2,
        AnotherIDUsed = 3,
    }

    /// <summary>
    /// Which save is kept when a social network is linked: the network's (Restore) or this one.
    /// </summary>
    public enum LinkSocialNetworkAction
    {
        SaveCurrent,
        Restore,
    }
}
