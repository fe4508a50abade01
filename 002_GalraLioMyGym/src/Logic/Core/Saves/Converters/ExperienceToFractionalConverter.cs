/*
 * Converts a version-26 save to 27. From the stored absolute experience and level it derives how
 * far the player is through the current level under the old threshold table. It writes that
 * fraction as experienceFract beside the unchanged experience and level fields.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    internal class ExperienceToFractionalConverter : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version) =>
            Equals(26, version);
        
        public override int GoalVersion => 27;
        
        /// <summary>
        /// Used as cumulative thresholds: the previous one is looked up by level, and the current
        /// one is the first entry above the experience.
        /// </summary>
        private readonly int[] oldTable =
        {
            0, 2, 9, 18, 54, 106, 186, 346, 606, 986,

            1506, 2226, 3426, 5026, 7226, 10226, 14226, 19426, 26026, 34026,

            44026, 56026, 70026, 87026, 107026, 131026, 159026, 192026, 230026, 274026,

            325026, 384026, 452026, 530026, 619026, 720026, 834026, 962026, 1105026, 1264026,

            1440026, 1634026, 1847026, 2080026, 2334026, 2610026, 2909026, 3232026, 3580026, 3954026,

            4355026, 4784026, 5242026, 5730026, 6249026, 6800026, 7384026, 8002026, 8655026, 9344026
        };       


        protected override void ConvertInternal(JObject jObject)
        {
            // Nothing is written unless both experience and level exist.
            if (jObject["PlayerProfile"]?["data"]?["experience"] == null
                || jObject["PlayerProfile"]["data"]["level"] == null) return;
            
            var exp = jObject["PlayerProfile"]["data"]["experience"].Value<int>();
            var level = jObject["PlayerProfile"]["data"]["level"].Value<int>();
            var ratio = GetExpRatio(exp, level);
            jObject["PlayerProfile"]["data"]["experienceFract"] = ratio;
        }
        
        private float GetExpRatio(int expValue, int curLevel)
        {
            // Levels at or past the table's end count as a full level, giving 1.
            if (curLevel >= oldTable.Length)
            {
                return 1;
            }
            // Example: with a previous threshold of 18 and a current threshold of 54, experience
            // 50 gives (50-18)/(54-18), about 0.889.
            return (float) (expValue - OldGetPrevExpThreshold(curLevel)) / (OldGetCurrentExpThreshold(expValue) - OldGetPrevExpThreshold(curLevel));
        }
        
        
        
        /// <summary>
        /// Returns oldTable[level-1], or 0 for level 0 and for any level outside the table.
        /// </summary>
        private int OldGetPrevExpThreshold(int level)
        {
            int prevLevel = 0;
            for (int i = 0; i < oldTable.Length; ++i)
            {
                if (level == i)
                {
                    return prevLevel;
                }
                prevLevel = oldTable[i];
            }
            return 0;
        }
        
        /// <summary>
        /// Scans for the first entry strictly greater than the experience, and returns -1 when none
        /// is greater.
        /// </summary>
        private int OldGetCurrentExpThreshold(int expValue)
        {
            for (int i = 0; i < oldTable.Length; ++i)
            {
                var curLevel = oldTable[i];
                if (expValue < curLevel)
                {
                    return curLevel;
                }
            }
            return -1;
        }
    }
}
