/*
 * Strange signal carrying a WindowType value. It is marked with Implements and adds no members.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class WindowOpened : Signal<WindowType>
    {
    }
}
