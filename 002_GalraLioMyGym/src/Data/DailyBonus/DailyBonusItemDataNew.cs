/*
 * JSON record of one bonus item's reward and whether it was claimed.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [JsonObject]
    public class DailyBonusItemDataNew
    {
        public bool claimed;
        public Cost reward = new Cost();
    }
}
