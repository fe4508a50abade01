/*
 * Picks one reward from the box by weighted chance, using each reward's dropRate as its weight;
 * every read of randomReward draws again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusBox
    {
        public List<DailyBonusReward> rewards = new List<DailyBonusReward>();

        public DailyBonusReward randomReward
        {
            get { return GetRandomReward(); }
        }

        /// <summary>
        /// Sums all weights, draws r in [0, sum) and returns the first reward whose running total
        /// exceeds r. For example, rates 10, 30 and 60 with r = 25 give totals 10 and then 40, so
        /// the second reward wins. An empty box or all-zero weights log an error and return null.
        /// </summary>
        private DailyBonusReward GetRandomReward()
        {
            var dropRateSum = 0;
            foreach (var reward in rewards)
            {
                dropRateSum += reward.dropRate;
            }

            var r = UnityEngine.Random.Range(0, dropRateSum);
            var dropRate = 0;
            foreach (var reward in rewards)
            {
                dropRate += reward.dropRate;
                if (dropRate > r)
                {
                    return reward;
                }
            }

            GalraLio.Debug.LogError("DailyBonusReward ACHTUNG!!!");
            return null;

        }
    }
}
