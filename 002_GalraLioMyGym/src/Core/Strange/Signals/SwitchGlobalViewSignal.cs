/*
 * Strange signal with one bool argument. It declares nothing beyond its base type.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SwitchGlobalViewSignal : Signal<bool>
    {
    }
}
