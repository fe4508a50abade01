/*
 * Maps the running count of opened gifts to a reward. A per-instance table holds fixed rewards for
 * gifts 1 to 40. It mixes currency rewards with building-resource rewards, whose resource type is
 * drawn at random once, when the table is built. GetReward looks up the gift number and falls back
 * to a small coin reward when the number is not in the table. It scales coin entries by player
 * level.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class GiftRewardGenerator
    {
        /// <summary>
        /// Shared spending info attached to every table reward and to level-scaled coin rewards,
        /// but not to the fallback reward.
        /// </summary>
        private static readonly SpendingInfo Info = new SpendingInfo("Christmas", "Gift");

        /// <summary>
        /// Keys are 1-based gift numbers; XmasLogic passes its opened count after incrementing it,
        /// so the first opened gift uses key 1. Entries are shared instances returned as they are,
        /// except coin entries.
        /// </summary>
        private readonly IDictionary<int, Reward> simpleRewards = new Dictionary<int, Reward>
        {
            [1] = new CurrencyReward(5.Of<FitBucks>(), Info, false),
            [2] = new CurrencyReward(3.Of<Candies>(), Info, false),
            [3] = new CurrencyReward(50.Of<Coins>(), Info, false),
            [4] = new CurrencyReward(4.Of<Toys>(), Info, false),
            [5] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [6] = new CurrencyReward(6.Of<Snowflakes>(), Info, false),
            [7] = new CurrencyReward(15.Of<FitBucks>(), Info, false),
            [8] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [9] = new CurrencyReward(6.Of<Candies>(), Info, false),
            [10] = new CurrencyReward(20.Of<FitBucks>(), Info, false),
            [11] = new CurrencyReward(100.Of<Coins>(), Info, false),
            [12] = new CurrencyReward(6.Of<Toys>(), Info, false),
            [13] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [14] = new CurrencyReward(25.Of<FitBucks>(), Info, false),
            [15] = new CurrencyReward(8.Of<Snowflakes>(), Info, false),
            [16] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [17] = new CurrencyReward(150.Of<Coins>(), Info, false),
            [18] = new CurrencyReward(8.Of<Candies>(), Info, false),
            [19] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [20] = new CurrencyReward(10.Of<Toys>(), Info, false),
            [21] = new CurrencyReward(30.Of<FitBucks>(), Info, false),
            [22] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [23] = new CurrencyReward(12.Of<Snowflakes>(), Info, false),
            [24] = new CurrencyReward(200.Of<Coins>(), Info, false),
            [25] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [26] = new CurrencyReward(10.Of<Candies>(), Info, false),
            [27] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [28] = new CurrencyReward(35.Of<FitBucks>(), Info, false),
            [29] = new CurrencyReward(250.Of<Coins>(), Info, false),
            [30] = new CurrencyReward(14.Of<Toys>(), Info, false),
            [31] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [32] = new CurrencyReward(16.Of<Snowflakes>(), Info, false),
            [33] = new CurrencyReward(300.Of<Coins>(), Info, false),
            [34] = new CurrencyReward(40.Of<FitBucks>(), Info, false),
            [35] = new CurrencyReward(12.Of<Candies>(), Info, false),
            [36] = new ResourcesReward(RandonExpansionsResurce(), 3, Info, true),
            [37] = new CurrencyReward(12.Of<Toys>(), Info, false),
            [38] = new CurrencyReward(400.Of<Coins>(), Info, false),
            [39] = new CurrencyReward(20.Of<Candies>(), Info, false),
            [40] = new CurrencyReward(50.Of<FitBucks>(), Info, false)
        };

        /// <summary>
        /// Picks one of eight resource types uniformly; Random.Range with int arguments excludes
        /// the upper bound, so the index runs 0 to 7. Each ResourcesReward entry calls this
        /// separately, so entries may differ from one another but stay fixed for this generator's
        /// lifetime.
        /// </summary>
        private static StorableType RandonExpansionsResurce()
        {
            var storables = new List<StorableType>
            {
                Storable.OfType<Brick>(),
                Storable.OfType<Cement>(),
                Storable.OfType<Ruler>(),
                Storable.OfType<Drill>(),
                Storable.OfType<Saw>(),
                Storable.OfType<ProductionHelmet>(),
                Storable.OfType<Ink>(),
                Storable.OfType<Hammer>()
            };
            return storables[Random.Range(0, storables.Count)];
        }

        public Reward GetReward(int giftNumber, int level)
        {
            // A missing key, such as gift 41 or 0, leaves reward null and yields 10 coins with no
            // spending info.
            simpleRewards.TryGetValue(giftNumber, out Reward reward);
            if (reward == null)
                return new CurrencyReward(10.Of(CurrencyType.Coins), null, false);

            // Coin amounts grow with level in a new reward, leaving the table entry untouched:
            // gift 3 at level 4 gives 50 × 4 = 200 coins.
            if (reward is CurrencyReward coinsReward
                && coinsReward.CurrencyType == CurrencyType.Coins)
                reward = new CurrencyReward((coinsReward.Amount * level).Of<Coins>(), Info, false);

            return reward;
        }
    }
}
