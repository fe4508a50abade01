/*
 * One weighted entry of a bonus box, read from CSV, that turns its reward name and count range
 * into a Cost.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusReward
    {
        public int boxId;
        public int dropRate;
        public int countMin;
        public int countMax;

        [CSVName("reward")]
        protected string _reward;

        public Cost reward
        {
            get { return GetReward(); }
        }

        [CSVName("")]
        private Cost GetReward()
        {
            // "Coins" and "Bucks" map to their currency types, and any other name is passed to
            // Storable.AsStorableType as a resource name.
            if (_reward == "Coins")
            {

                return new Cost(Cost.CostType.CoinsOnly, randomCount);
            }
            else if (_reward == "Bucks")
            {
                return new Cost(Cost.CostType.BucksOnly, randomCount);
            }
            else
            {
                return new Cost(Storable.AsStorableType(_reward), randomCount);
            }
        }

        /// <summary>
        /// Unity's int Range excludes its maximum, so the +1 makes countMax reachable: min 2 and
        /// max 4 yield 2, 3 or 4. Every read of reward rolls a new count.
        /// </summary>
        private int randomCount
        {
            get { return UnityEngine.Random.Range(countMin, countMax + 1); }
        }
    }
}
