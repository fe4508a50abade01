/*
 * Defines the JuiceBarData save component: the count of order slots (2 for a new save), the juice
 * orders, and fruit trees keyed by string. The 8 and 16 are only initial capacities.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.JuiceBar;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("JuiceBarData")]
    public class JuiceBarSaveModel : IComponentSave
    {
        public const int DefaultSlotsCount = 2;

        [JsonProperty] public int orderSlotsAvailable = DefaultSlotsCount;

        [JsonProperty] public List<JuiceOrder> orders = new List<JuiceOrder>(8);

        [JsonProperty] public Dictionary<string, FruitTree> fruitTrees = new Dictionary<string, FruitTree>(16);
    }
}
