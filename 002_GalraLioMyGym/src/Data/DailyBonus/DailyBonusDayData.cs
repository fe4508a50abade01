/*
 * Plain record of a day, its level and a box1 value.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusDayData
    {
        public int day;
        public int level;
        public int box1;
    }
}
