/*
 * Sealed parameterless Strange signal marked with Implements. It carries no data.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    [Implements]
    public sealed class OnTutorialStarted : Signal { }
}
