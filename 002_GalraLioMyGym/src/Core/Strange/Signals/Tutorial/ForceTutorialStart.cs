/*
 * Strange signal carrying a string argument. It is marked with Implements for implicit binding.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    [Implements]
    public class ForceTutorialStart : Signal<string>
    {
    }
}
