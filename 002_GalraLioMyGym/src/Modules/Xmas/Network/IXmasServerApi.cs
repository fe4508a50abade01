using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    /// <summary>
    /// The Xmas event's server calls: whether a gift can go to a friend today, and sending it.
    /// </summary>
    public interface IXmasServerApi
    {
        Task<ApiResponse<GenericResponseStatus, CanGiveGiftResponse>> CanGiveGiftToFriend(Player friend);

        Task<ApiResponse<GenericResponseStatus>> GiveGiftToFriend(Player friend);
    }
}
