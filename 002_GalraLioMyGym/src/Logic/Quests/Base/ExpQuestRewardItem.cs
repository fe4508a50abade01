/*
 * Experience quest reward made of a base amount and optional bonus bounds that add up field by
 * field when two such items merge. Unlike currency rewards, the player reward uses no random roll:
 * it always grants base plus maximum bonus.
 */
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public class ExpQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        public readonly int baseReward;
        public readonly int bonusMinReward;
        public readonly int bonusMaxReward;


        public ExpQuestRewardItem(int baseReward, int bonusMinReward, int bonusMaxReward) : this(baseReward)
        {
            this.bonusMinReward = bonusMinReward;
            this.bonusMaxReward = bonusMaxReward;
        }


        /// <summary>
        /// Leaves both bonus bounds at 0, which formats as no bonus.
        /// </summary>
        public ExpQuestRewardItem(int baseReward)
        {
            this.baseReward = baseReward;
        }


        public string ToString(
            string noBonusFormatString,
            string singleBonusFormatString,
            string rangeBonusFormatString,
            string bonusColorRGBHex)
        {
            if (bonusMinReward <= 0)
            {
                // A minimum bonus of 0 or less is shown as no bonus; a maximum above the minimum
                // shows a range, otherwise the minimum is shown alone.
                return string.Format(noBonusFormatString, baseReward);
            }

            if (bonusMaxReward > bonusMinReward)
            {
                return string.Format(rangeBonusFormatString, baseReward, bonusColorRGBHex, bonusMinReward, bonusMaxReward);
            }

            return string.Format(singleBonusFormatString, baseReward, bonusColorRGBHex, bonusMinReward);
        }


        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            return another.GetType() == GetType();
        }


        public IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new System.Exception("Trying to combine different quest rewards");
            }

            return (ExpQuestRewardItem) another + this;
        }


        public override string ToString()
        {
            // Shows only the base, not any bonus.
            return $"{baseReward}";
        }


        public static ExpQuestRewardItem operator +(ExpQuestRewardItem left, ExpQuestRewardItem right)
        {
            return new ExpQuestRewardItem(left.baseReward + right.baseReward,
                left.bonusMinReward + right.bonusMinReward,
                left.bonusMaxReward + right.bonusMaxReward);
        }

        /// <summary>
        /// Example: base 100 with bonus 10..20 always grants 120 experience.
        /// </summary>
        public Reward PlayerReward => new ExpReward(baseReward + bonusMaxReward);
    }
}
