/*
 * Exposes one currency quest reward to UnityWeld data binding as an icon and an amount string. The
 * icon is looked up from the type of the reward's base reward. The amount text is built by the
 * reward itself from the three inherited bonus format strings and the bonus colour as an RGB hex
 * value.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class CurrencyRewardViewModel : QuestRewardViewModel
    {
        [Binding]
        public Sprite Icon
        {
            get
            {
                return Icons.Currencies.IconByType(Reward.BaseReward.Type);
            }
        }

        [Binding]
        public string Amount
        {
            get
            {
                // Returns null rather than throwing when the constructor was given a null reward.
                return Reward?.ToString(NoBonusFormatString,
                                        SingleBonusFormatString,
                                        RangeBonusFormatString,
                                        BonusColor.ToRGBHex());
            }
        }

        private Logic.Quests.Base.CurrencyQuestRewardItem Reward { get; set; }

        public CurrencyRewardViewModel(Logic.Quests.Base.CurrencyQuestRewardItem reward)
        {
            Reward = reward;
        }
    }
}
