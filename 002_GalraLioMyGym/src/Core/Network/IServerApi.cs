/*
 * Declares the client's calls to the game server: boot, client id lookup, friend saves, account
 * deletion, consent, messages, equipment help, friends and follows, likes, leaderboards and social
 * network links. Each call is asynchronous. Most return an ApiResponse typed by a status enum and,
 * when data comes back, a result type. GetFriendsAsync instead returns a plain tuple of status and
 * friend array, and Offline is shared state rather than a call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// The game server's calls, each answered with its request's response.
    /// </summary>
    public interface IServerApi
    {
        /// <summary>
        /// Set when the player chose to go on without the server after a failed boot.
        /// </summary>
        bool Offline { get; set; }

        /// <summary>
        /// Both timeouts go into the boot request unchanged; only this call reports
        /// GenericNetworkStatus.
        /// </summary>
        Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectionTimeout, float timeout);
        /// <summary>
        /// Takes an admin key alongside the profile id and returns the client id data.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string profileId, string adminKey);
        /// <summary>
        /// The friend's save comes back as raw bytes, with its own status enum.
        /// </summary>
        Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string friendId);
        Task<ApiResponse<GenericResponseStatus>> DeleteAccount();
        Task<ApiResponse<GenericResponseStatus>> RevokePrivateDataCollectingConsent();

        /// <summary>
        /// Both message queries take a starting time; the public variant also takes a profile id.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime fromTime);
        Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime fromTime, string profileId);
        Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId);
        /// <summary>
        /// Equipment is named by its integer id; helping also names the friend whose equipment it
        /// is.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int equipmentId);
        Task<ApiResponse<GenericResponseStatus>> HelpFixEquipmentAsync(string friendId, int equipmentId);

        /// <summary>
        /// When logFailure is false, a failed call is returned without a warning.
        /// </summary>
        Task<(GetFriendsStatus status, FriendInfo[] content)> GetFriendsAsync(bool logFailure);
        Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync();
        Task<ApiResponse<GenericResponseStatus>> FollowAsync(string profileId);
        Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string profileId);
        Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profileId);
        Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync(string profileId);
        /// <summary>
        /// The start index, friends-only flag and leaderboard type all go into one request.
        /// </summary>
        Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int startIndex, bool friendsOnly, string leaderboardType);

        /// <summary>
        /// The network type and the player's id on that network select the account; detailed is
        /// passed through to the request.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus, GetSocialStatusResponseData>> GetSocialStatus(SocialNetworkType network, string networkId, bool detailed);
        Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(SocialNetworkType network, string networkId, string name);
        Task<ApiResponse<GenericResponseStatus>> RelinkSocialNetworkAsync(SocialNetworkType network, string networkId);
        Task<ApiResponse<GenericResponseStatus>> RestoreAccountFromSocialNetworkAsync(SocialNetworkType network, string networkId);
        /// <summary>
        /// Sends a list of friend ids for one social network.
        /// </summary>
        Task<ApiResponse<GenericResponseStatus>> PostFriends(SocialNetworkType network, List<string> friendIds);
    }
}
