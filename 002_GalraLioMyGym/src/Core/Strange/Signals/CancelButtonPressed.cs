/*
 * Parameterless Strange signal. Dispatching it notifies listeners with no data.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class CancelButtonPressed : Signal
    {
    }
}
