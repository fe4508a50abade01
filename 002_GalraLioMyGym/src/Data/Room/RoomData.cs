/*
 * Saved state of one room: its current size, the saves of its blocks, its expand level and an
 * expansion unlock timer.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RoomData
    {
        [JsonProperty]
        public RoomCoordinates currentSize;

        [JsonProperty]
        public List<RoomBlockSave> blocks;

        [JsonProperty]
        public int expandLevel;

        [JsonProperty]
        public TimerFloat expandUnlockTimer;
    }
}
