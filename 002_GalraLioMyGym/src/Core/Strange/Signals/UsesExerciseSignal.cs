/*
 * Sealed Strange signal that passes an Exercise value to its listeners. It adds no members.
 */
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [StrangelyInstantiated]
    public sealed class UsesExerciseSignal : Signal<Exercise> { }
}
