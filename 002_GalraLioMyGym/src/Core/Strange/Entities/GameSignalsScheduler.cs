/*
 * Signal scheduler that takes its coroutine provider from the default injection binding instead of
 * the "Global"-named one used by SignalScheduler.
 */
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class GameSignalsScheduler : SignalScheduler
    {
        [Inject]
        public override ICoroutineProvider Coroutiner
        {
            get;
            set;
        }
    }
}
