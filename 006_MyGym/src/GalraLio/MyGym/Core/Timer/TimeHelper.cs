/*
 * Provides a seconds-since-startup clock that advances with the UTC wall clock instead of Unity's
 * frame time. One snapshot pairs Time.realtimeSinceStartup with DateTime.UtcNow, and each read
 * adds the UTC seconds elapsed since that snapshot to the captured startup value.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Timer
{
    public static class TimeHelper
    {
        public static float RealtimeSinceStartup
        {
            get
            {
                var now = DateTime.UtcNow;
                var deltaSec = (now - context.initialDateTime).TotalSeconds;

                if (deltaSec < 0d)
                {
                    Debug.LogWarningFormat("Time jumped backwards! Initial date: {0}, Current date: {1}, delta: {2}. Will use zero delta",
                        context.initialDateTime, now, deltaSec);
                }
                
                // Example: a snapshot at 12.5 s read 3 UTC seconds later gives 15.5. A backwards
                // clock jump is clamped to a zero delta, so the result never falls below the
                // snapshot.
                var t = context.initialTimeAfterStartup + System.Math.Max(0, (float)deltaSec);
                return t;
            }
        }

        public static DateTime RealtimeStartupDateTime => context.initialDateTime;
        public static float InitialTimeAfterStartup => context.initialTimeAfterStartup;
        
        private static readonly Context context = new Context(Time.realtimeSinceStartup, DateTime.UtcNow);

        private class Context
        {
            public readonly float initialTimeAfterStartup;
            public readonly DateTime initialDateTime;

            public Context(float initialTimeAfterStartup, DateTime initialDateTime)
            {
                this.initialTimeAfterStartup = initialTimeAfterStartup;
                this.initialDateTime = initialDateTime;
            }
        }
    }
}
