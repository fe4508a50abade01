/*
 * JSON record pairing a bonus day number with whether the user accepted it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [JsonObject]
    public class DailyBonusDataNew
    {
        public int dayNumber;
        public bool acceptedByUser;
    }
}
