/*
 * Produces repeatable Christmas currency bonuses for quest rewards from a stored seed. One method
 * rolls for a single random currency, and the other adds all three.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Modules.Xmas.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class XmasExtraRewardGenerator
    {
        private readonly int seed;

        public XmasExtraRewardGenerator(int seed)
        {
            this.seed = seed;
        }
        
        public QuestRewards AddExtraReward(QuestRewards rewards, int quantity)
        {
            // A new Random is built on each call from the stored seed, so identical seeds give
            // identical draws every time.
            var random = new System.Random(seed);

            // 60% of draws add nothing. With the split below, the overall odds are 6% candies, 14%
            // toys and 20% snowflakes.
            if (random.NextDouble() < .6)
            {
                return rewards;
            }

            //Then choose which reward to give. Candy - 15% chance, Toy - 35%, Snowflake - 50%,
            var chance = random.NextDouble();

            if (chance < .15)
            {
                return rewards + new CurrencyQuestRewardItem<Candies>(quantity);
            }
            else if (chance < .5)
            {
                return rewards + new CurrencyQuestRewardItem<Toys>(quantity);
            }
            else
            {
                return rewards + new CurrencyQuestRewardItem<Snowflakes>(quantity);
            }
        }

        /// <summary>
        /// Unconditional: for example, a quantity of 4 adds 4 candies, 4 toys and 4 snowflakes.
        /// </summary>
        public QuestRewards AddExtraEachRewards(QuestRewards rewards, int quantity)
        {
            return rewards
                    + new CurrencyQuestRewardItem<Candies>(quantity)
                    + new CurrencyQuestRewardItem<Toys>(quantity)
                    + new CurrencyQuestRewardItem<Snowflakes>(quantity);
        }
    }
}
