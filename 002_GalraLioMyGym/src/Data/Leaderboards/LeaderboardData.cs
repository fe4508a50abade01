/*
 * Holds one leaderboard page, built by Leaderboards.RequestLeaderboard and sent through
 * LeaderboardUpdatedSignal.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Data.Leaderboards
{
    public class LeaderboardData
    {
        public LeaderboardRecord[] records;
        public LeaderboardRecord myRecord;
        public bool hasMoreRecords;
        public bool isFriendsOnly;
        public int firstIndex;
        public bool notConnectedToLeaderboard;
    }
}
