using System;
using System.Diagnostics;
using GalraLio.MyGym.Core.Custom.api;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Measures real time with a stopwatch started at construction, and frozen time as the real
    /// time the engine's unscaled frame clock did not cover.
    /// </summary>
    public class TimeObserver : ITimeObserver
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly float frameClockStart = UnityEngine.Time.unscaledTime;

        public ITimePoint CurrentTimePoint()
        {
            var real = (float)clock.Elapsed.TotalSeconds;
            var frames = UnityEngine.Time.unscaledTime - frameClockStart;
            return new TimePoint(real, Math.Max(0f, real - frames));
        }

        public ITimePoint ElapsedTimePoint(ITimePoint since)
        {
            var now = CurrentTimePoint();
            return new TimePoint(now.TimeSince - since.TimeSince, Math.Max(0f, now.TimePause - since.TimePause));
        }

        private sealed class TimePoint : ITimePoint
        {
            public TimePoint(float timeSince, float timePause)
            {
                TimeSince = timeSince;
                TimePause = timePause;
            }

            public float TimeSince { get; }

            public float TimePause { get; }
        }
    }
}
