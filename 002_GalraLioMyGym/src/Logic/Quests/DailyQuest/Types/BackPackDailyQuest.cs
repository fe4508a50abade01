/*
 * A daily quest that advances one step each time the player claims a daily quest of another type,
 * up to the maximum grade configured for its type. It has no icon and no hint. The manager checks
 * storage space before it can be claimed and swaps it for a regenerated one on each new day.
 */
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.View.UI;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;
using UnityEngine;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using static GalraLio.MyGym.Data.Stats;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using UnityEngine.SocialPlatforms;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BackPackDailyQuest : DailyQuest
    {
        private int MaxGrade;

        [Inject]
        public QuestClaimed<DailyQuest, DailyQuestData> DailyQuestClaimed { get; set; }

        public BackPackDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.BackPack;

        public override string Title => Data.Loc.Get("dailyQuestTypeDailyQuestQuestSubTitle");
        public override Sprite Icon => null;

        public override QuestHintResult PerformHint()
        {
            // Always reports an error result.
            return QuestHintResult.Error;
        }

        
        public override void Subscribe()
        {
            // MaxGrade is read here rather than in the constructor, so an unsubscribed quest keeps
            // 0 and no claim can advance it.
            MaxGrade = DataTables.instance.DailyQuestSettings.GetConfig(data.dailyQuestType).maxGrade;
            DailyQuestClaimed.AddListener(OnDailyQuestClaimed);
        }

        
        private void OnDailyQuestClaimed(DailyQuest dailyQuest)
        {
            // Claims of backpack quests never count. With a MaxGrade of 3, a claim while
            // data.Grade is 0, 1 or 2 completes a step, and at 3 nothing happens.
            if (dailyQuest.DailyQuestType != DailyQuestType.BackPack && data.Grade < MaxGrade)
            {
                CompleteStep();
            }
        }
        
        public override void Unsubscribe()
        {
            // Must pair with Subscribe so that claims stop reaching this quest.
            DailyQuestClaimed.RemoveListener(OnDailyQuestClaimed);
        }
    }
}
