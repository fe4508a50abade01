/*
 * Strange signal that sends a single bool to its listeners. It has no extra logic.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ApplicationPausedSignal : Signal<bool>
    {
    }
}
