/*
 * Saved juice bar state: the open order slots, starting at two, the orders, and the fruit trees by
 * string key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.JuiceBar
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JuiceBarPersistentData
    {
        public const int DefaultSlotsCount = 2;

        [JsonProperty]
        public int orderSlotsAvailable = JuiceBarPersistentData.DefaultSlotsCount;

        /// <summary>
        /// 8 and 16 are initial capacities, not limits.
        /// </summary>
        [JsonProperty]
        public List<JuiceOrder> orders = new List<JuiceOrder>(8);

        [JsonProperty]
        public Dictionary<string, FruitTree> fruitTrees = new Dictionary<string, FruitTree>(16);
    }
}
