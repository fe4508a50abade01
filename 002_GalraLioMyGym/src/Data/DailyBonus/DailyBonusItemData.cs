/*
 * JSON record of one bonus item: paid and top flags, its reward, its unlock price, and closed,
 * which starts as true.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [JsonObject]
    public class DailyBonusItemData
    {
        public bool paid;
        public bool isTop;
        public Cost reward = new Cost();
        public Cost unlockPrice = new Cost();
        public bool closed = true;
    }
}
