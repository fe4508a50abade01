/*
 * Stopwatch that starts on construction and reports elapsed milliseconds, either stopping or
 * restarting depending on whether the measured work continues asynchronously.
 */
using System.Diagnostics;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    class CommandWatch : Stopwatch
    {
        public CommandWatch()
        {
            Start();
        }

        public bool Async { get; private set; }

        public long Stop(bool retrain)
        {
            var t = ElapsedMilliseconds;
            // Assigns Async from the argument and then tests it: false stops the watch, true
            // restarts timing from zero.
            if (!(Async = retrain))
            {
                Stop();
                return t;
            }
            else
            {
                Restart();
                return t;
            }
        }
    }
}
