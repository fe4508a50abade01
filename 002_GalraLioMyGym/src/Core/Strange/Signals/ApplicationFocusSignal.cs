/*
 * Strange signal that carries one bool to its listeners. It adds no members of its own.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ApplicationFocusSignal : Signal<bool>
    {
    }
}
