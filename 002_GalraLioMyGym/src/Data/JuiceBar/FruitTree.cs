/*
 * Saved state of one juice bar fruit tree: its unlock flag, regeneration timer and fruit count.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;

namespace GalraLio.MyGym.Data.JuiceBar
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FruitTree
    {
        [JsonProperty] public bool unlocked;
        [JsonProperty] public TimerFloat maxFruitsRegenTimer;
        [JsonProperty] public int numFruits;
    }
}
