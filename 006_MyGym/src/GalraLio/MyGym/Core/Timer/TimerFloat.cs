/*
 * Counts down a fixed duration by storing its end as a point on the TimeHelper clock (TimeEnd).
 * Remaining time, time passed, ratio and end DateTime are all worked out from it on every read.
 * Only SecondsTotal and SecondsToFinish are serialized, so reading JSON back rebases TimeEnd onto
 * the current clock through the SecondsToFinish setter.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Timer
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TimerFloat : IComparable<TimerFloat>
    {
        [JsonProperty("secondsTotal")] public float SecondsTotal { get; private set; }

        [JsonProperty("secondsToFinish")]
        public float SecondsToFinish
        {
            get
            {
                var secRest = TimeEnd - TimeHelper.RealtimeSinceStartup;
                return secRest > 0 ? secRest : 0;
            }
            set
            {
                // A negative value is logged and treated as zero remaining, which ends the timer
                // now.
                if (value >= 0)
                    TimeEnd = value + TimeHelper.RealtimeSinceStartup;
                else
                {
                    Debug.LogError("Wrong value!");
                    TimeEnd = TimeHelper.RealtimeSinceStartup;
                }
            }
        }

        [JsonIgnore] public float TimeEnd { get; private set; }

        [JsonIgnore]
        public float SecondsPassed
        {
            get
            {
                Normalize();
                var secondsPassed = SecondsTotal - SecondsToFinish;
                return secondsPassed;
            }
        }

        /// <summary>
        /// Whole UTC seconds since the end moment, truncated; this is negative while the timer is
        /// still running.
        /// </summary>
        [JsonIgnore] public int TimeSinceCompletion => (int)(DateTime.UtcNow - EndDateTime).TotalSeconds;

        [JsonIgnore]
        public float Ratio
        {
            get
            {
                if (SecondsTotal <= 0)
                {
                    Debug.Log("TimerFloat: secondsTotal = 0");
                    return 0f;
                }

                Normalize();

                // Example: SecondsTotal 10 with 4 s remaining gives 6 s passed and a ratio of 0.6.
                return SecondsPassed / SecondsTotal;
            }
        }

        [JsonIgnore]
        public TimeSpan TimeSpan
        {
            get
            {
                Normalize();
                return TimeSpan.FromSeconds(SecondsToFinish);
            }
        }

        [JsonIgnore]
        public DateTime EndDateTime
        {
            get
            {
                Normalize();
                return TimeHelper.RealtimeStartupDateTime + TimeSpan.FromSeconds(TimeEnd -
                    TimeHelper.InitialTimeAfterStartup);
            }
        }

        public TimerFloat(float secondsTotal)
        {
            SecondsTotal = secondsTotal;
            TimeEnd = secondsTotal + TimeHelper.RealtimeSinceStartup;
        }

        public void FastForward(float seconds)
        {
            // A negative argument moves the end later, and Normalize then caps the remaining time
            // at SecondsTotal.
            TimeEnd -= seconds;
            Normalize();
        }

        public void Complete()
        {
            FastForward(SecondsTotal);
        }

        public int CompareTo(TimerFloat other)
        {
            // Orders timers by remaining time, so all finished timers compare equal at zero.
            return SecondsToFinish.CompareTo(other.SecondsToFinish);
        }


        /// <summary>
        /// Caps remaining time at SecondsTotal. Example: with a total of 10, FastForward(-5) at the
        /// start would leave 15 remaining, and this resets it to 10.
        /// </summary>
        private void Normalize()
        {
            var secondsTotal = SecondsTotal;
            var secondsPassed = secondsTotal - SecondsToFinish;

            if (secondsPassed < 0) SecondsToFinish = secondsTotal;
            else if (secondsPassed > secondsTotal) SecondsToFinish = 0;
        }
    }
}
