/*
 * Fills the texts of the backpack daily-quest reward hint once, at Start, through UnityWeld
 * bindings. It takes the first BackPack daily quest whose grade does not exceed the configured max
 * grade. It sums all non-wrench reward amounts into AmountResource and shows the wrench amount
 * separately as AmountRepair. It then picks a localized title by grade. Each bound string raises
 * PropertyChanged only when its value changes under ordinal comparison.
 */
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    [Binding]
    public class BackPackRewardHintView : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        /// <summary>
        /// Localization keys for the title at grades 0, 1 and 2.
        /// </summary>
        private const string LocKeySmall = "idDailyQuestRewardSmallTitle";
        
        private const string LocKeyNormal = "idDailyQuestRewardNormalTitle";
        
        private const string LocKeyBig = "idDailyQuestRewardBigTitle";
        
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Binding]
        public string AmountResource
        {
            get { return amountResource; }
            set
            {
                if (string.Equals(amountResource, value, System.StringComparison.Ordinal))
                    return;
                amountResource = value;
                OnPropertyChanged("AmountResource");
            }
        }

        [Binding]
        public string AmountRepair
        {
            get { return amountRepair; }
            set
            {
                if (string.Equals(amountRepair, value, System.StringComparison.Ordinal))
                    return;
                amountRepair = value;
                OnPropertyChanged("AmountRepair");
            }
        }

        [Binding]
        public string TitleRewardName
        {
            get { return titleRewardName; }
            set
            {
                if (string.Equals(titleRewardName, value, System.StringComparison.Ordinal))
                    return;
                titleRewardName = value;
                OnPropertyChanged("TitleRewardName");
            }
        }

        /// <summary>
        /// The fields start empty rather than null, so bindings read an empty string until Start
        /// fills them. AmountRepair stays empty when the quest has no wrench reward.
        /// </summary>
        private string amountResource = string.Empty;
        
        private string amountRepair = string.Empty;
        
        private string titleRewardName = string.Empty;

        /// <summary>
        /// Сhange of content depending of reward
        /// </summary>
        protected override void Start()
        {
            base.Start();

            var quest = LogicQuests.DailyQuests.Quests.FirstOrDefault(dailyQuest =>
                dailyQuest.DailyQuestType.Equals(Data.Quests.DailyQuest.DailyQuestType.BackPack) &&
                dailyQuest.Grade <= DataTables.instance.DailyQuestSettings
                    .GetConfig(Data.Quests.DailyQuest.DailyQuestType.BackPack).maxGrade);
            // With no matching quest, all three texts stay empty.
            if (quest == null) return;

            int amountResourceInt = 0;
            int amountRepairInt;
            // Example: rewards {Wrench: 3, A: 10, B: 5} give AmountRepair "3" and AmountResource
            // "15". If several rewards are wrenches, the last one enumerated wins, because each
            // one overwrites AmountRepair.
            foreach (var reward in quest.RewardResource)
            {
                if (reward.Key is Wrench)
                {
                    amountRepairInt = reward.Value;
                    AmountRepair = amountRepairInt.ToString();
                    continue;
                }

                amountResourceInt += reward.Value;
            }

            AmountResource = amountResourceInt.ToString();
            
            // Grades other than 0, 1 and 2 leave the title as it was, which is empty unless it was
            // set earlier.
            switch (quest.Grade)
            {
                case 0:
                    TitleRewardName = Data.Loc.Get(LocKeySmall);
                    break;
                case 1:
                    TitleRewardName = Data.Loc.Get(LocKeyNormal);
                    break;
                case 2:
                    TitleRewardName = Data.Loc.Get(LocKeyBig);
                    break;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the subscribers whenever a change happens.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
