using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    /// <summary>
    /// Signal we get when network status changes: from online to offline,
    /// from offline to online, etc.
    /// </summary>
    public class NetworkStatusChanged : Signal<GenericNetworkStatus>
    {
    }
}
