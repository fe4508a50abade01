/*
 * Turns a quest's rewards into a list of view models that the UI binds through the Rewards
 * property. The list order is the become-sportsman entry, currency rewards, experience, then
 * resource rewards. Each entry receives the format strings and bonus color set on this component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class QuestRewardView : UIGenericMonoBehaviour
    {
        [SerializeField]
        protected string noBonusFormatString;
        [SerializeField]
        protected string singleBonusFormatString;
        [SerializeField]
        protected string rangeBonusFormatString;

        [SerializeField]
        protected Color bonusColor;

        [Binding]
        public ObservableList<QuestRewardViewModel> Rewards { get; set; } = new ObservableList<QuestRewardViewModel>();

        public void SetRewards(QuestRewards rewards, bool shouldBecomeSportsman)
        {
            var result = new List<QuestRewardViewModel>();

            // For example, with shouldBecomeSportsman true and rewards of coins, one other
            // currency, experience and one resource, the list becomes become-sportsman, the other
            // currency, experience, resource.
            if (shouldBecomeSportsman)
            {
                result.Add(new BecomeSportsmanRewardViewModel());
            }

            // Currencies are sorted by the numeric value of their type, highest first.
            var currencyItems = rewards.RewardItems.OfType<CurrencyQuestRewardItem>()
                .OrderByDescending(item => item.BaseReward.Type)
                .ToList();
            
            foreach (var rewardItem in currencyItems)
            {
                // There is no need to show "Coin" reward if shouldBecomeSportsman
                // because that's how we get sportsman and "BecomingSportsman" icon is more valuable.
                if (shouldBecomeSportsman && rewardItem.BaseReward.Type == CurrencyType.Coins)
                    continue;

                result.Add(new CurrencyRewardViewModel(rewardItem));
            }
            
            // A null experience entry adds nothing.
            var expItem = rewards.experience;
            if (expItem != null)
            {
                result.Add(new ExpRewardViewModel(expItem));
            }

            foreach (var rewardItem in rewards.RewardItems.OfType<ResourceQuestRewardItem>())
            {
                result.Add(new ResourceRewardViewModel(rewardItem));
            }
            
            foreach (var rewardViewModel in result)
            {
                rewardViewModel.NoBonusFormatString = noBonusFormatString;
                rewardViewModel.RangeBonusFormatString = rangeBonusFormatString;
                rewardViewModel.SingleBonusFormatString = singleBonusFormatString;
                rewardViewModel.BonusColor = bonusColor;
            }

            // The bound list is emptied and refilled on each call, so no earlier rewards remain.
            Rewards.Clear();
            Rewards.AddRange(result);
        }
    }
}
