using System;
using GalraLio.MyGym;
using Newtonsoft.Json;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// The saved form of an AutoRestoringValue: its value, when the point being restored started
    /// to count and when it was paused (UTC). Time passed since the save is restored on load.
    /// </summary>
    public class AutoRestoringValueSerialized
    {
        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("restoreStart")]
        public DateTime? RestoreStart { get; set; }

        [JsonProperty("pausedAt")]
        public DateTime? PausedAt { get; set; }

        public void CreateFrom(AutoRestoringValue source)
        {
            (Value, RestoreStart, PausedAt) = source.State;
        }

        public void ApplyTo(AutoRestoringValue target, IDateTime dateTime, int restoreSeconds)
        {
            target.DateTime = dateTime;
            target.RestorePeriod = TimeSpan.FromSeconds(restoreSeconds);
            target.State = (Value, RestoreStart, PausedAt);
        }
    }
}
