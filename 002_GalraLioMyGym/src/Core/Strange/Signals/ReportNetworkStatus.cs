/*
 * Strange signal carrying a GenericNetworkStatus. It is marked with Implements for implicit
 * binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class ReportNetworkStatus : Signal<GenericNetworkStatus>
    {
        
    }
}
