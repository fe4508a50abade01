/*
 * Strange signal with two arguments, a WindowType and an IWindowOptions. It is marked with
 * Implements for implicit binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowWithOptionsRequest : Signal<WindowType, IWindowOptions>
    {
    }
}
