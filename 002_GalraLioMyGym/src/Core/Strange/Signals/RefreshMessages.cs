/*
 * Parameterless Strange signal. Listeners receive the dispatch without any payload.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class RefreshMessages : Signal
    {

    }
}
