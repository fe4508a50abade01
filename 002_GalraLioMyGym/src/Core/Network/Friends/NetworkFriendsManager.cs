/*
 * Keeps the local list of friends and suggested players, refreshes it from the server and
 * announces every change through signals. Initialize hooks the FriendsExpired signal and loads
 * once. Each refresh replaces the cache, appends possible friends, schedules the next expiry and
 * dispatches SocialFriendsUpdated with a copy. Follow and Unfollow call the server and then start
 * a refresh without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Data;


using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Friends
{
    public class NetworkFriendsManager : IFriendsManager
    {
        [Inject] public ISocialManager SocialManager { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }
        [Inject] public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }


        [Inject] public SocialFriendsUpdated SocialFriendsUpdated { get; set; }
        [Inject] public FollowerChanged FollowerChanged { get; set; }
        [Inject] public FriendsExpired FriendsExpired { get; set; }
        [Inject("Global")] public SignalScheduler SignalScheduler { get; set; }
        [Inject("Global")] public ICoroutineProvider Coroutiner { get; set; }
        [Inject] public AvatarLoader AvatarLoader { get; set; }
        [Inject] public Constraints Constraints { get; set; }

        public DateTime NextRefreshTime { get; private set; }
        private List<Player> cachedFriends = new List<Player>();
        /// <summary>
        /// Returns a copy, so callers cannot change the cached list.
        /// </summary>
        public List<Player> Friends => cachedFriends.ToList();


        /// <summary>
        /// Yields -1 only when the cache is null; players of type Followee are the ones counted.
        /// </summary>
        public int TotalFollowers => cachedFriends?.Count(player => player.Type == PlayerType.Followee) ?? -1;
        public bool CanAddMoreFollowers => cachedFriends.Count(player => player.Type == PlayerType.Followee) <
                                           Constraints.FollowersLimit;


        public void Initialize()
        {
            // Each FriendsExpired signal triggers a refresh, and a successful refresh schedules
            // the next signal, so updates repeat for as long as possible-friends calls succeed.
            FriendsExpired.AddListener(() => { RefreshFriendsFromServer(); });
            RefreshFriendsFromServer();
        }

        public void FriendsRequested()
        {
            // A non-empty cache is served at once. Otherwise the refresh dispatches the list once
            // the server answers, because the call is not awaited here.
            if (cachedFriends.Any())
            {
                SocialFriendsUpdated.Dispatch(cachedFriends.ToList());
                return;
            }

            RefreshFriendsFromServer();
        }

        public async void Follow(Player player)
        {
            var response = await ServerApi.FollowAsync(player.ProfileId);
            if (response.IsOk)
            {
                player.Type = PlayerType.Followee;
                RefreshFriendsFromServer();
                FollowerChanged.Dispatch(player);
            }
        }

        public async Task Unfollow(Player player)
        {
            // The player leaves the cache before the server answers and is not put back if the
            // request fails, until a later refresh rebuilds the list. Removal matches by
            // reference, since Player does not override Equals.
            cachedFriends.Remove(player);
            var response = await ServerApi.UnfollowAsync(player.ProfileId);
            if (response.IsOk)
            {
                player.Type = PlayerType.Stranger;
                RefreshFriendsFromServer();
                FollowerChanged.Dispatch(player);
            }
        }

        public async Task<(GetFriendsStatus status, FriendInfo[] content)> RefreshFriendsFromServer()
        {
            Debug.Log("Refreshing friends...");
            var result = await ServerApi.GetFriendsAsync(true);
            // A null friends payload gives an empty list, and the previous cache is replaced, not
            // merged.
            cachedFriends = result.Item2?.Select(info => new Player(info)).ToList() ?? new List<Player>();
            var possibleFriendsResponse = await ServerApi.GetPossibleFriendsAsync();
            if (possibleFriendsResponse.IsOk)
            {
                cachedFriends.AddRange(possibleFriendsResponse.Result.records.Select(info => new Player(info))
                                                              .ToList());
                // The delay is at least 30 seconds, plus 2: secondsTillExpire 10 schedules 32 s
                // ahead, and 120 schedules 122 s ahead.
                float expireSeconds = Mathf.Max(30f, possibleFriendsResponse.Result.secondsTillExpire);
                NextRefreshTime = DateTime.UtcNow + TimeSpan.FromSeconds(expireSeconds + 2);
                // Only a successful possible-friends call schedules the next FriendsExpired; after
                // a failure, this call sets no new expiry.
                SignalScheduler.Schedule<FriendsExpired>(NextRefreshTime, true);
            }

            foreach (var player in cachedFriends)
            {
                AvatarLoader.RefreshAvatarFor(player);
            }
            SocialFriendsUpdated.Dispatch(cachedFriends.ToList());
            // Returns only the friends response; possible friends reach listeners through the
            // dispatched list.
            return result;
        }
    }
}
