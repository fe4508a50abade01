/*
 * Immutable collection of quest reward items in which compatible items are merged on construction.
 * The constructor groups items by runtime type and folds each group with MayBeCombinedWith and
 * CombineWith, so resource items of different resources stay as separate entries. Adding another
 * collection or a single item builds a new instance that is merged again, and ToPlayerRewards maps
 * items that can grant something into Reward objects.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public struct QuestRewards
    {
        /// <summary>
        /// Set only by the constructors; a default-initialized struct holds null here.
        /// </summary>
        public readonly List<IQuestRewardItem> RewardItems;


        /// <summary>
        /// First coins item after merging, or null if none.
        /// </summary>
        public CurrencyQuestRewardItem<Coins> coins =>
            RewardItems.OfType<CurrencyQuestRewardItem<Coins>>().FirstOrDefault();

        public ExpQuestRewardItem experience =>
            RewardItems.OfType<ExpQuestRewardItem>().FirstOrDefault();


        public QuestRewards(IEnumerable<IQuestRewardItem> rewardItems)
        {
            // GroupBy keeps the order in which types first appear, so coins 10, exp 5, coins 20
            // becomes coins 30 then exp 5.
            RewardItems = rewardItems.GroupBy(item => item.GetType())
                .SelectMany((grouping, a) => CombineMultiple(grouping, a))
                .ToList();
        }

        private static IEnumerable<IQuestRewardItem> CombineMultiple(IGrouping<System.Type, IQuestRewardItem> grouping, int a)
        {
            var result = new List<IQuestRewardItem>();
            bool first = true;
            foreach (var item in grouping)
            {
                if (first)
                {
                    first = false;
                    result.Add(item);
                }
                else
                {
                    var combined = false;
                    foreach (var group in result)
                    {
                        // The merged item is moved to the end. Example: wood 3, stone 2, wood 4
                        // ends as stone 2, wood 7.
                        if (item.MayBeCombinedWith(group))
                        {
                            result.Remove(group);
                            result.Add(group.CombineWith(item));
                            combined = true;
                            break;
                        }
                    }
                    if (!combined)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// The cast makes this call the enumerable constructor instead of itself.
        /// </summary>
        public QuestRewards(params IQuestRewardItem[] rewardItems) : this((IEnumerable<IQuestRewardItem>)rewardItems)
        {
        }


        public static QuestRewards operator +(QuestRewards qr1, QuestRewards qr2)
        {
            return new QuestRewards(qr1.RewardItems.Concat(qr2.RewardItems));
        }


        public static QuestRewards operator +(QuestRewards qr1, IQuestRewardItem item)
        {
            return new QuestRewards(qr1.RewardItems.Concat(new[] {item}));
        }


        public IEnumerable<Reward> ToPlayerRewards()
        {
            // Evaluated lazily: each enumeration reads PlayerReward again, so currency bonuses are
            // re-rolled on each pass.
            return RewardItems
                .OfType<IHasPlayerReward>()
                .Select(item => item.PlayerReward);
        }
    }
}
