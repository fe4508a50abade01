/*
 * Placement settings for the idle trainer reward, with no fields beyond the base placement.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public sealed class IdleTrainerReward : PlacementConfig { }
}
