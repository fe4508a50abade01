/*
 * Picks a random sportsman type with weights inversely proportional to each type's coin cost, so
 * cheaper types come up more often. The weight table is static and is built once by Init; later
 * Init calls are ignored. GetRndType then walks the cumulative weights to map a random number onto
 * a type.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Logic.SportAgency
{
    public static class SportAgencyRndSlots
    {
        private class RndItem
        {
            public SportsmanType type;
            public int probability;
        }

        private static List<RndItem> items = new List<RndItem>();
        /// <summary>
        /// A nonzero sum marks the table as built.
        /// </summary>
        private static int sumProbability = 0;
        
        public static void Init(Dictionary<SportsmanType, SportsmanData> members)
        {
            if (sumProbability != 0)
                return;
            
            if (members == null || members.Count == 0)
            {
                Debug.LogError("Can't init SportAgencyRndSlots bcs of void table");
                // An empty or null table falls back to Sportsman_0 alone, so Init still produces
                // one item.
                members = new Dictionary<SportsmanType, SportsmanData>
                {{SportsmanType.Sportsman_0, DataTables.instance.sportsmen[SportsmanType.Sportsman_0]}};
            }

            var priority =
                members.Aggregate(int.MaxValue, (current, mem) => UnityEngine.Mathf.Min(current, mem.Value.coins));

            RndItem[] parsedMembers = members.Select(i => new RndItem
            {
                type = i.Key,
                probability = (int) (((float) priority) / i.Value.coins * 1000)
            }).ToArray();

            items.AddRange(parsedMembers);

            sumProbability = parsedMembers.Sum(i => i.probability);
        }

        public static SportsmanType GetRndType()
        {
            // The upper bound is exclusive, so rnd is between 0 and sum − 1.
            int rnd = UnityEngine.Random.Range(0, sumProbability);
            int currentSum = 0;
            foreach (var rndItem in items)
            {
                // Each item owns the range [currentSum, currentSum + weight). Example: with
                // 1000/500/250, rnd 1200 falls in [1000, 1500), which is the second item.
                if (rnd >= currentSum && rnd < currentSum + rndItem.probability)
                    return rndItem.type;
                currentSum += rndItem.probability;
            }

            RndItem lastItem = items[items.Count - 1];
            if (rnd > currentSum && rnd < currentSum + lastItem.probability)
                return lastItem.type;

            // If no range matched, an error is logged and Sportsman_0 is returned.
            Debug.LogError("ACHTUNG! SportAgencyRndSlots");
            return SportsmanType.Sportsman_0;
        }
    }
}
