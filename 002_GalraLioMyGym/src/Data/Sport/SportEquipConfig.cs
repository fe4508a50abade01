/*
 * Describes one sport equipment shop item as read from JSON: id, name, mesh prefab name, price,
 * the required upgrade level and a room localisation id. All setters are private, so outside code
 * can only read these values after deserialization.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// Sport equipment shop entry, read from JSON.
    /// </summary>
    [JsonObject]
    public class SportEquipConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("mesh_prefab")]
        public string Mesh { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("required_upgrade_level")]
        public int RequiredUpgradeLevel { get; private set; }

        [JsonProperty("room_loc_id")]
        public string RoomLocId { get; private set; }
    }
}
