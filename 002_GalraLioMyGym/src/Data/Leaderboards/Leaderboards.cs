/*
 * Fetches a leaderboard page from the server and broadcasts the outcome on
 * LeaderboardUpdatedSignal, using property-injected dependencies. A failed request dispatches
 * null. A missing social profile dispatches data with only notConnectedToLeaderboard set. On
 * success, the server's records are copied into a new LeaderboardData together with the request's
 * firstIndex and friendsOnly.
 */
using System;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Data.Leaderboards
{
    [Implements]
    public class LeaderboardUpdatedSignal : strange.extensions.signal.impl.Signal<LeaderboardData>{}

    [Implements]
    public class Leaderboards
    {
        [Inject]
        public IServerApi ServerApi { get; set; }
        [Inject]
        public LeaderboardUpdatedSignal LeaderboardUpdatedSignal { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfileManager { get; set; }

        public int UnlockLevel => 12;

        /// <summary>
        /// Compares against the fixed unlock level of 12, so a level 11 profile sees IsLocked as
        /// true and level 12 unlocks it.
        /// </summary>
        public bool IsLocked => PlayerProfileManager.level < UnlockLevel;

        /// <summary>
        /// Because the method is async void, callers cannot await it; the result reaches them only
        /// through the signal.
        /// </summary>
        public async void RequestLeaderboard(int firstIndex, bool friendsOnly, string id)
        {
            Debug.Log($"index: {firstIndex}");
            var response = await ServerApi.GetLeaderboardAsync(firstIndex, friendsOnly, id);
            var result = response.Result;
            var status = response.Status;
            Debug.Log($"Leadeboard status: {status}");

            // Any status other than OK or NoSocialProfile counts as a failure, so listeners must
            // handle a null payload.
            if (status != GetLeaderboardStatus.NoSocialProfile && status != GetLeaderboardStatus.OK)
            {
                LeaderboardUpdatedSignal.Dispatch(null);
            }
            else if (status == GetLeaderboardStatus.NoSocialProfile)
            {
                LeaderboardUpdatedSignal.Dispatch(new LeaderboardData(){notConnectedToLeaderboard = true});
            } else
            {
                var data = new LeaderboardData
                {
                    firstIndex = firstIndex,
                    hasMoreRecords = result.hasMoreRecords,
                    isFriendsOnly = friendsOnly,
                    myRecord = result.myRecord,
                    records = result.records
                };
                LeaderboardUpdatedSignal.Dispatch(data);
            }
        }
    }
}
