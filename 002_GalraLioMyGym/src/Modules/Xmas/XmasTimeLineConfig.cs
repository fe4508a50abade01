/*
 * The JSON shape of the event timeline: start, soft end and hard end times, read from the keys
 * named in the attributes.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Modules.Xmas
{
    [JsonObject]
    public class XmasTimelineConfig
    {
        [JsonProperty("startOfEvent")]
        public DateTime StartOfChristmasEvent { get; set; }
        [JsonProperty("softEndOfEvent")]
        public DateTime SoftEndOfEvent { get; set; }
        [JsonProperty("hardEndOfEvent")]
        public DateTime HardEndOfEvent { get; set; }
    }
}
