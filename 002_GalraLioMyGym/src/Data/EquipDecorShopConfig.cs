/*
 * Two JSON-mapped shop entry types. The first carries a single price plus a list of alternative
 * prices, and the second carries a single price with a level and an inherit flag. Every setter is
 * private, so values arrive only through Json.NET deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class EquipDecorShopConfig : IHasPriceConfig, IHasMultiPriceConfig
    {
        [JsonProperty( "id" )] 
        public int Id { get; private set; }

        [JsonProperty( "name" )]
        public string Name { get; private set; }

        [JsonProperty( "mesh_prefab" )]
        public string Mesh { get; private set; }

        [JsonProperty( "price" )]
        public ItemPriceConfig PriceConfig { get; private set; }

        /// <summary>
        /// Starts as an empty list, so it is not null when the JSON has no multiprice key.
        /// </summary>
        [JsonProperty( "multiprice" )]
        public List<ItemPriceConfig> MultiPriceConfigs { get; private set; } = new List<ItemPriceConfig>();
    }
    
    [JsonObject]
    public class InteriorShopConfig : IHasPriceConfig
    {
        [JsonProperty( "id" )] 
        public int Id { get; private set; }

        [JsonProperty( "inherit" )] 
        public bool InheritFromDefaultShop { get; private set; }

        [JsonProperty( "price" )] 
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty( "level" )] 
        public int Level { get; private set; }
    }
}
