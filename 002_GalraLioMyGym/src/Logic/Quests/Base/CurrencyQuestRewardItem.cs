/*
 * Quest reward for an amount of one currency, made of a fixed base amount plus an optional random
 * bonus between two bounds. The abstract class holds the values and the text formatting; the
 * generic subclass, tied to a concrete currency type T, adds summing of two rewards and the random
 * roll. Items merge only with items of exactly the same runtime type, and PlayerReward turns the
 * rolled total into a CurrencyReward.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public abstract class CurrencyQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        public ICurrency BaseReward { get; protected set; }
        public int BonusMinReward { get; protected set; }
        public int BonusMaxReward { get; protected set; }

        public override string ToString()
        {
            // A minimum bonus of 0 or less counts as no bonus, whatever the maximum is.
            if (BonusMinReward <= 0)
            {
                return $"{BaseReward}";
            }

            if (BonusMaxReward > BonusMinReward)
            {
                return $"{BaseReward} +{BonusMinReward}..{BonusMaxReward}";
            }

            // Reached when max is not above min, so the single bonus shown is the maximum.
            return $"{BaseReward} +{BonusMaxReward}";
        }


        public string ToString(
            string noBonusFormatString,
            string singleBonusFormatString,
            string rangeBonusFormatString,
            string bonusColorRGBHex)
        {
            if (BonusMinReward <= 0)
            {
                return string.Format(noBonusFormatString, BaseReward);
            }

            if (BonusMaxReward > BonusMinReward)
            {
                // Format arguments: {0} base, {1} colour, {2} minimum, {3} maximum.
                return string.Format(rangeBonusFormatString, BaseReward, bonusColorRGBHex, BonusMinReward, BonusMaxReward);
            }

            // Unlike the plain ToString, the single-bonus form passes the minimum.
            return string.Format(singleBonusFormatString, BaseReward, bonusColorRGBHex, BonusMinReward);
        }


        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            // Exact runtime type match, so a coins item only merges with another coins item of the
            // same generic type.
            return another.GetType() == GetType();
        }


        public abstract ICurrency CalculateTotalReward();
        public abstract IQuestRewardItem CombineWith(IQuestRewardItem another);

        /// <summary>
        /// Each read rolls the bonus again through CalculateTotalReward.
        /// </summary>
        public Reward PlayerReward => new CurrencyReward(CalculateTotalReward());
    }


    public class CurrencyQuestRewardItem<T> : CurrencyQuestRewardItem where T : Currency<T>, new()
    {
        protected CurrencyQuestRewardItem()
        {
        }
        public CurrencyQuestRewardItem(ICurrency baseReward)
        {
            BaseReward = baseReward;
            BonusMinReward = 0;
            BonusMaxReward = 0;
        }

        public CurrencyQuestRewardItem(ICurrency baseReward, int bonusMinReward, int bonusMaxReward)
        {
            BaseReward = baseReward;
            BonusMinReward = bonusMinReward;
            BonusMaxReward = bonusMaxReward;
        }

        public CurrencyQuestRewardItem(int baseReward, int bonusMinReward, int bonusMaxReward)
        {
            BaseReward = Currency<T>.Create(baseReward);
            BonusMinReward = bonusMinReward;
            BonusMaxReward = bonusMaxReward;
        }


        public CurrencyQuestRewardItem(int baseReward = 0)
        {
            BaseReward = Currency<T>.Create(baseReward);
            BonusMinReward = 0;
            BonusMaxReward = 0;
        }


        public static CurrencyQuestRewardItem<T> operator +(CurrencyQuestRewardItem<T> left, CurrencyQuestRewardItem<T> right)
        {
            // Terrible workaround for right items coming from Json parsing. Because reasons.
            if (left.BaseReward == null)
            {
                // An operand with no base reward is returned as it is and contributes nothing to
                // the sum.
                return right;
            }

            if (right.BaseReward == null)
            {
                return left ;
            }

            // Bases and both bonus bounds are summed separately. Example: 10 (+1..3) plus 5
            // (+2..4) gives 15 (+3..7).
            return new CurrencyQuestRewardItem<T>(Currency<T>.Create(left.BaseReward.Amount + right.BaseReward.Amount),
                left.BonusMinReward + right.BonusMinReward,
                left.BonusMaxReward + right.BonusMaxReward);
        }

        public override ICurrency CalculateTotalReward()
        {
            // Unity's integer Random.Range excludes the maximum: base 10, bonus 2..5 yields 12 to
            // 14, and equal bounds always yield the minimum.
            return Currency<T>.Create(BaseReward.Amount + Random.Range(BonusMinReward, BonusMaxReward));
        }

        public override IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new System.Exception("Trying to combine different quest rewards");
            }

            // The cast is sound because MayBeCombinedWith has just confirmed the exact type.
            return (CurrencyQuestRewardItem<T>) another + this;
        }
    }
}
