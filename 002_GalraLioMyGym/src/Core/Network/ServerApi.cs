/*
 * Implements IServerApi by building one request object per call and handing it to the injected
 * XNetworkCore. Every call but GetFriendsAsync returns the task from XNetworkCore unchanged;
 * GetFriendsAsync awaits it and reshapes the response. After injection, Init makes this instance
 * the session's controller, so Init needs Session already set. Offline and isNewClientId are plain
 * state that this class stores but never reads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Network.Shared;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Sends each call as its request through XNetworkCore. It is the session's controller: the
    /// login tells it whether the client id is new.
    /// </summary>
    public class ServerApi : IServerApi
    {
        /// <summary>
        /// Every call goes through this core, so it must be injected before any call is made.
        /// </summary>
        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        [Inject]
        public Session Session { get; set; }

        /// <summary>
        /// Nothing here checks it: requests are sent whether or not it is set.
        /// </summary>
        public bool Offline { get; set; }

        /// <summary>
        /// Set by the login: the server created this client id just now.
        /// </summary>
        public bool isNewClientId;

        [PostConstruct]
        public void Init()
        {
            // Throws NullReferenceException if Session was not injected before this runs.
            Session.Controller = this;
        }

        /// <summary>
        /// Expression-bodied and not awaited: the core's task is returned as it is.
        /// </summary>
        public Task<ApiResponse<GenericNetworkStatus, BootData>> BootAsync(float connectionTimeout, float timeout)
            => NetworkCore.SendAsync(new BootRequest(connectionTimeout, timeout));

        public Task<ApiResponse<GenericResponseStatus, GetClientIdResponseData>> GetCidAsync(string profileId, string adminKey)
            => NetworkCore.SendAsync(new GetClientIdRequest(profileId, adminKey));

        /// <summary>
        /// The request type here is named for a profile, though the method speaks of a save.
        /// </summary>
        public Task<ApiResponse<DownloadFriendSaveStatus, byte[]>> GetFriendsSave(string friendId)
            => NetworkCore.SendAsync(new GetFriendsProfileRequest(friendId));

        public Task<ApiResponse<GenericResponseStatus>> DeleteAccount()
            => NetworkCore.SendAsync(new DeleteAccountRequest());

        public Task<ApiResponse<GenericResponseStatus>> RevokePrivateDataCollectingConsent()
            => NetworkCore.SendAsync(new RevokeConsentRequest());

        public Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetAllMessages(DateTime fromTime)
            => NetworkCore.SendAsync(new AllMessagesRequest(fromTime));

        public Task<ApiResponse<GenericResponseStatus, MessagesResponseData>> GetPublicMessages(DateTime fromTime, string profileId)
            => NetworkCore.SendAsync(new PublicMessagesRequest(fromTime, profileId));

        public Task<ApiResponse<GenericResponseStatus>> RemoveMessageAsync(string messageId)
            => NetworkCore.SendAsync(new RemoveMessageRequest(messageId));

        /// <summary>
        /// AksForHelpRequest is used under that name.
        /// </summary>
        public Task<ApiResponse<GenericResponseStatus>> AskForHelpAsync(int equipmentId)
            => NetworkCore.SendAsync(new AksForHelpRequest(equipmentId));

        public Task<ApiResponse<GenericResponseStatus>> HelpFixEquipmentAsync(string friendId, int equipmentId)
            => NetworkCore.SendAsync(new HelpFixEquipmentRequest(friendId, equipmentId));

        /// <summary>
        /// The friends list, or null content when the call failed.
        /// </summary>
        public async Task<(GetFriendsStatus status, FriendInfo[] content)> GetFriendsAsync(bool logFailure)
        {
            // Awaited without ConfigureAwait, so the rest of the method resumes on the captured
            // context.
            var response = await NetworkCore.SendAsync(new GetFriendsRequest());
            // Logs only a failed call, and only when asked; it records both the generic and the
            // specific status.
            if (!response.IsOk && logFailure)
            {
                Debug.LogWarning($"Getting friends failed: {response.GenericStatus}, {response.Status}");
            }
            // The status is always returned; content is null on failure, and also on success when
            // Result is null. Example: a failed call gives (its status, null).
            return (response.Status, response.IsOk ? response.Result?.friends : null);
        }

        public Task<ApiResponse<GenericResponseStatus, PossibleFriendsResponseData>> GetPossibleFriendsAsync()
            => NetworkCore.SendAsync(new GetPossibleFriendsRequest());

        public Task<ApiResponse<GenericResponseStatus>> FollowAsync(string profileId)
            => NetworkCore.SendAsync(new FollowRequest(profileId));

        public Task<ApiResponse<GenericResponseStatus>> UnfollowAsync(string profileId)
            => NetworkCore.SendAsync(new UnfollowRequest(profileId));

        public Task<ApiResponse<GenericResponseStatus, LikesResponseData>> GetLikesAsync(string profileId)
            => NetworkCore.SendAsync(new GetLikesRequest(profileId));

        public Task<ApiResponse<GenericResponseStatus, LikesResponseData>> LikeAsync(string profileId)
            => NetworkCore.SendAsync(new PostLikeRequest(profileId));

        public Task<ApiResponse<GetLeaderboardStatus, LeaderboardResponseData>> GetLeaderboardAsync(int startIndex, bool friendsOnly, string leaderboardType)
            => NetworkCore.SendAsync(new GetLeaderboardRequest(startIndex, friendsOnly, leaderboardType));

        public Task<ApiResponse<GenericResponseStatus, GetSocialStatusResponseData>> GetSocialStatus(SocialNetworkType network, string networkId, bool detailed)
            => NetworkCore.SendAsync(new GetSocialStatusRequest(network, networkId, detailed));

        public Task<ApiResponse<GenericResponseStatus>> LinkSocialNetworkAsync(SocialNetworkType network, string networkId, string name)
            => NetworkCore.SendAsync(new LinkSocialNetworkRequest(network, networkId, name));

        public Task<ApiResponse<GenericResponseStatus>> RelinkSocialNetworkAsync(SocialNetworkType network, string networkId)
            => NetworkCore.SendAsync(new RelinkSocialNetworkRequest(network, networkId));

        public Task<ApiResponse<GenericResponseStatus>> RestoreAccountFromSocialNetworkAsync(SocialNetworkType network, string networkId)
            => NetworkCore.SendAsync(new RestoreSocialNetworkRequest(network, networkId));

        public Task<ApiResponse<GenericResponseStatus>> PostFriends(SocialNetworkType network, List<string> friendIds)
            => NetworkCore.SendAsync(new PostFriendsRequest(friendIds, network));
    }
}
