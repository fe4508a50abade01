/*
 * Defines the JSON shapes for friend entries, linked social network accounts and leaderboard rows.
 * FriendInfo and NetworkInfo use OptIn, so only their marked fields map to the snake_case keys.
 * LeaderboardRecord uses plain JsonObject, so all of its public fields are serialized under their
 * own names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FriendInfo
    {
        [JsonProperty("profile_id")]
        public string profileId;

        [JsonProperty("title_network")]
        public Social.SocialNetworkType SocialNetwork;

        [JsonProperty("id_network")]
        public string networkId;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("level")]
        public int level;

        [JsonProperty("is_friend")]
        public bool isFriend;

        [JsonProperty("is_followee")]
        public bool isFollowee;

        [JsonProperty("need_help")]
        public bool needHelp;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class NetworkInfo
    {
        [JsonProperty("title_network")]
        public Social.SocialNetworkType SocialNetwork;

        [JsonProperty("id_network")]
        public string networkId;

        [JsonProperty("name")]
        public string name;
    }

    [JsonObject]
    public class LeaderboardRecord
    {
        public int index;

        public int level;
        public bool isFriend;
        public bool isFollowee;
        public string name;
        public string profileId;

        /// <summary>
        /// With IgnoreAndPopulate, a zero score is left out when writing. When the key is absent on
        /// reading, score takes its default value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int score;

        /// <summary>
        /// This is left out when writing if it equals the enum's default value, and it is filled
        /// with that default when the key is missing.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Social.SocialNetworkType SocialNetwork;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string networkId;

        /// <summary>
        /// Each access builds a new instance, so a caller that changes the returned record does not
        /// affect other callers.
        /// </summary>
        public static LeaderboardRecord Default
        {
            get
            {
                return new LeaderboardRecord { SocialNetwork = Social.SocialNetworkType.Error };
            }
        }
    }
}
