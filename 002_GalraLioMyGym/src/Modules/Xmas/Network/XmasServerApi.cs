/*
 * Sends the two Xmas gift requests through the injected network core. For friends flagged IsLina
 * it skips the network and builds a successful response locally. Callers get the same response
 * shape either way.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    [UsedImplicitly]
    public class XmasServerApi : IXmasServerApi
    {
        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        #region XmasServer API implementation

        public async Task<ApiResponse<GenericResponseStatus, CanGiveGiftResponse>> CanGiveGiftToFriend(Player friend)
        {
            // For an IsLina friend the answer is always OK with status CanGive, so gifting to them
            // is never refused.
            if (friend.IsLina)
            {
                var response = new ApiResponse<GenericResponseStatus, CanGiveGiftResponse>
                {
                    GenericStatus = GenericNetworkStatus.OK,
                    Status = GenericResponseStatus.Ok,
                    Result = new CanGiveGiftResponse{CanGiveGift = CanGiveGiftStatus.CanGive}
                };
                return response;
            }
            return await NetworkCore.SendAsync<GenericResponseStatus, CanGiveGiftResponse>(new CanGiveGiftRequest(friend.ProfileId));
        }

        public async Task<ApiResponse<GenericResponseStatus>> GiveGiftToFriend(Player friend)
        {
            // Same local shortcut: an OK response is returned and the give-gift request is never
            // sent for this friend.
            if (friend.IsLina)
            {
                var response = new ApiResponse<GenericResponseStatus>()
                {
                    Status = GenericResponseStatus.Ok,
                    GenericStatus = GenericNetworkStatus.OK,
                };
                
                return response;
            }
            // Other friends are addressed by their ProfileId, which becomes the last path segment
            // of the request.
            return await NetworkCore.SendAsync<GenericResponseStatus>(new GiveGiftRequest(friend.ProfileId));
        }

        #endregion XmasServer API implementation
    }
}
