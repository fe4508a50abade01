namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// The outcome of a request as far as the connection and the server are concerned. OK is 1,
    /// NotInitialized (no answer yet) 0, problems are negative. Each request's own status enum
    /// repeats the values it meets under the same numbers and adds its own answers from 2 up, so
    /// the two convert into each other through int.
    /// </summary>
    public enum GenericNetworkStatus
    {
        NotInitialized = 0,
        OK = 1,
        NetworkUnavailable = -1,
        ConnectionFailed = -2,
        LocalConnectionError = -3,
        InvalidResponse = -4,
        InvalidRequest = -5,
        BadRequest = -6,
        ServerMaintenance = -7,
        OutdatedVersion = -8,
        ObsoleteVersion = -9,
        ForbiddenInReadOnly = -10,
    }

    /// <summary>
    /// The login answer; its numbers match GenericNetworkStatus, which a failed login is told as.
    /// </summary>
    public enum LoginStatus
    {
        NotInitialized = (int)GenericNetworkStatus.NotInitialized,
        OK = (int)GenericNetworkStatus.OK,
        ConnectionFailed = (int)GenericNetworkStatus.ConnectionFailed,
        InvalidResponse = (int)GenericNetworkStatus.InvalidResponse,
    }

    /// <summary>
    /// The current connection state, as the last requests left it.
    /// </summary>
    public interface INetworkStatusChecker
    {
        /// <summary>
        /// CachedStatus, or NetworkUnavailable when the device has no connection now.
        /// </summary>
        GenericNetworkStatus CurrentStatus { get; }

        GenericNetworkStatus CachedStatus { get; }
    }
}
