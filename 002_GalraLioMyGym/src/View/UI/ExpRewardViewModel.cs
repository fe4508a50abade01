/*
 * Exposes an experience quest reward to UnityWeld binding as one amount string. The reward formats
 * that string itself from the inherited no-bonus, single-bonus and range-bonus format strings plus
 * the bonus colour in RGB hex.
 */
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class ExpRewardViewModel : QuestRewardViewModel
    {
        [Binding]
        public string Amount
        {
            get
            {
                // Yields null when the constructor received a null reward.
                return Reward?.ToString(NoBonusFormatString,
                                        SingleBonusFormatString,
                                        RangeBonusFormatString,
                                        BonusColor.ToRGBHex());
            }
        }

        private Logic.Quests.Base.ExpQuestRewardItem Reward { get; set; }

        public ExpRewardViewModel(Logic.Quests.Base.ExpQuestRewardItem reward)
        {
            Reward = reward;
        }
    }
}
