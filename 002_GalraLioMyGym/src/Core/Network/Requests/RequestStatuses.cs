namespace GalraLio.MyGym.Core.Network.Requests
{
    // Status enums of single requests: OK (1) and the generic failures keep GenericNetworkStatus's
    // numbers (see there), a request's own answers count from 2.

    /// <summary>
    /// For requests whose only answer of their own is success.
    /// </summary>
    public enum GenericResponseStatus
    {
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        Ok = (int)GenericNetworkStatus.OK,
        ConnectionFailed = (int)GenericNetworkStatus.ConnectionFailed,
        InvalidResponse = (int)GenericNetworkStatus.InvalidResponse,
    }

    public enum GetProfileDataStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotFound = 2,
        InvalidResponse = (int)GenericNetworkStatus.InvalidResponse,
    }

    public enum SendProfileDataStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NotFound = 2,
        Conflict = 3,
    }

    public enum GetLeaderboardStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        NoSocialProfile = 2,
    }

    public enum PurchaseVerificationStatus
    {
        OK = (int)GenericNetworkStatus.OK,
        VerificationFailed = 2,
        CannotPerformVerification = 3,
    }

    /// <summary>
    /// The Xmas gift answer, read by name from the "status" field.
    /// </summary>
    public enum CanGiveGiftStatus
    {
        CanGive,
        AlreadyGivenToday,
    }
}
