/*
 * Strange signal with a single bool argument. It has no members of its own.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class QuitFromApp : Signal<bool>
    {
    }
}
