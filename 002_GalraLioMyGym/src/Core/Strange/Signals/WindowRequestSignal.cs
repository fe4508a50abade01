/*
 * Strange signal carrying a WindowType value. It is marked with Implements for implicit binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowRequestSignal : Signal<WindowType>
    {
    }
}
