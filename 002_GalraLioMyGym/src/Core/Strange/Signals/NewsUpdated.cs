/*
 * Parameterless Strange signal used only as a notification. It has no members.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class NewsUpdated : Signal
    {
    }
}
