/*
 * Status codes for downloading a friend's save; each member reuses the numeric value of its
 * GenericNetworkStatus counterpart.
 */
namespace GalraLio.MyGym.Core.Network.Shared
{
    public enum DownloadFriendSaveStatus
    {
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        OK = (int)GenericNetworkStatus.OK,
    }
}
