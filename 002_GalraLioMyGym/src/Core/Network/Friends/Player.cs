/*
 * Represents another player in friend and leaderboard lists. It is built from a server FriendInfo,
 * from a LeaderboardRecord, or from an inspector-defined PlayerDescriptor for the premade
 * character.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Friends
{
    using MyGym.Core.Social;

    public class Player
    {
        public const string LinaProfileId = "598dd5e2db2900148a31e5a0";

        public SocialNetworkType SocialNetwork { get; }
        public string NetworkId { get; }
        public string ProfileId { get; }
        public string Name { get; }
        public Gender Gender { get; }
        public int Level { get; }
        /// <summary>
        /// Settable so follow actions can update it, while the constructors pick Friend or Followee
        /// from the server flags.
        /// </summary>
        public PlayerType Type { get; set; }
        public bool NeedHelp { get; }
        public bool IsLina => ProfileId == LinaProfileId;
        /// <summary>
        /// Only the PlayerDescriptor constructor assigns this, so the other constructors leave it
        /// null.
        /// </summary>
        public Sprite Avatar { get; private set; }

        public Player(FriendInfo info)
        {
            SocialNetwork = info.SocialNetwork;
            NetworkId = info.networkId;
            ProfileId = info.profileId;
            Level = info.level;
            Name = info.name;
            Gender = Gender.Undefined;
            NeedHelp = info.needHelp;
            // When both flags are set, Followee wins because it is assigned last; with neither
            // flag set, Type keeps its default value.
            if (info.isFriend)
                Type = PlayerType.Friend;
            if (info.isFollowee)
                Type = PlayerType.Followee;
        }

        /// <summary>
        /// Unlike the FriendInfo constructor, this one leaves Gender and NeedHelp at their
        /// defaults.
        /// </summary>
        public Player(LeaderboardRecord record)
        {
            SocialNetwork = record.SocialNetwork;
            NetworkId = record.networkId;
            Level = record.level;
            ProfileId = record.profileId;
            Name = record.name;
            if (record.isFriend)
                Type = PlayerType.Friend;
            if (record.isFollowee)
                Type = PlayerType.Followee;
        }

        /// <summary>
        /// Builds the premade character: its ProfileId is LinaProfileId, so IsLina is true, and its
        /// type is always Friend.
        /// </summary>
        public Player(PlayerDescriptor playerDescriptor)
        {
            SocialNetwork = SocialNetworkType.Facebook;
            NetworkId = "Premade Character";
            ProfileId = LinaProfileId;
            Avatar = playerDescriptor.avatar;
            Level = playerDescriptor.level;
            Name = playerDescriptor.name;
            Gender = playerDescriptor.gender;
            Type = PlayerType.Friend;
        }
    }

    /// <summary>
    /// Serializable so Unity can edit and store it in inspector fields.
    /// </summary>
    [System.Serializable]
    public struct PlayerDescriptor
    {
        public int level;
        public string name;
        public Gender gender;
        public Sprite avatar;

        public PlayerDescriptor(int level, string name, Gender gender, Sprite avatar)
        {
            this.level = level;
            this.name = name;
            this.gender = gender;
            this.avatar = avatar;
        }
    }
}
