/*
 * Parameterless Strange signal marked with Strange's Implements attribute for implicit binding. It
 * has no members.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class OffersWindowClosed : Signal
    {
    }
}
