using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Network.Friends
{
    /// <summary>
    /// The player's friends, the players they follow and suggested players, kept from the server.
    /// </summary>
    public interface IFriendsManager
    {
        List<Player> Friends { get; }
        int TotalFollowers { get; }
        bool CanAddMoreFollowers { get; }
        DateTime NextRefreshTime { get; }

        void Initialize();

        void FriendsRequested();

        void Follow(Player player);

        Task Unfollow(Player player);
    }

    /// <summary>
    /// How a player relates to this one; Stranger (the default) is a suggested player.
    /// </summary>
    public enum PlayerType
    {
        Stranger,
        Friend,
        Followee,
        Follower,
        Facebook,
    }

    /// <summary>
    /// The friends window's tabs, in the window's order (the value is the tab index).
    /// </summary>
    public enum FriendsTabType
    {
        Unknown = -1,
        Friends,
        Followers,
        FindFriends,
    }

    /// <summary>
    /// Limits of the social features.
    /// </summary>
    public class Constraints
    {
        /// <summary>
        /// How many players one may follow.
        /// </summary>
        public int FollowersLimit { get; set; } = 10;
    }
}
