/*
 * Parameterless Strange signal marked with Implements. Dispatching it sends no data.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowHideRequest : Signal
    {
    }
}
