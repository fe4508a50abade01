/*
 * Keeps the player's list of daily quests filled, replaced and rewarded, and saves it together
 * with the time of the last claim for each quest type. Quests come from the generator or from the
 * save model, are injected through the binder, and are then added to the base manager's list.
 * Adds, replacements, completions and non-backpack claims each end by recounting the quests that
 * need the player's attention and dispatching that number. A new day resets every quest's grade
 * and swaps out backpack quests, and a quest whose time runs out is replaced by a regenerated one
 * in the same list position. Each load callback ends by topping the list up to the count the
 * generator allows for the player's level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestManager : BaseQuestManager<DailyQuest, Data.Quests.DailyQuest.DailyQuestData>,
                                     IPersistent<DailyQuestsSaveModel>
    {
        /// <summary>
        /// Built by QuestSkipSettings on its first read and reused after that.
        /// </summary>
        private ISkipSettings cachedQuestSkipSettingss;


        /// <summary>
        /// A seconds value stored per quest type on each claim; it is restored from the save model
        /// and written back to it.
        /// </summary>
        public Dictionary<DailyQuestType, double> LastClaimed = new Dictionary<DailyQuestType, double>();
        
        #region Injected fields
        [Inject]
        public RewardModifiersFactory<DailyQuest> RewardModifierFactory { get; set; }
        [Inject]
        public QuestSeen<DailyQuest, Data.Quests.DailyQuest.DailyQuestData> QuestSeen { get; set; }
        [Inject]
        public DailyQuestReplaced DailyQuestReplaced { get; set; }
        
        [Inject]
        public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IDailyQuestGenerator DailyQuestGenerator { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }
        
        [Inject]
        public SaveRequested SaveRequested { get; set; }
        
        [Inject]
        public IAnalytics Analytics { get; set; }
        
        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }
        
        [Inject]
        public IDateTime DateTime { get; set; }
        
        [Inject]
        public NewDayStarted NewDayStarted { get; set; }
        #endregion

        public Priority LoadPriority { get { return Priority.High; } }
        /// <summary>
        /// Built from the daily quest balance data on the first read only, so the cached instance
        /// keeps the skip settings it was created with.
        /// </summary>
        public ISkipSettings QuestSkipSettings => cachedQuestSkipSettingss ?? (cachedQuestSkipSettingss = new BalanceDataSkipSettings(DataTables.instance.balanceData.Quests.DailyQuests.questSkipSettings));

        /// <summary>
        /// Listeners are attached before the first count, so later seen quests and day changes
        /// refresh the dispatched number.
        /// </summary>
        public override void Start()
        {
            base.Start();

            QuestSeen.AddListener(OnQuestSeen);
            NewDayStarted.AddListener(NewDayHandler);
            CountUpdatedQuests();
        }

        public override void OnDestroy()
        {
            // Removes the two listeners that Start added before the base teardown runs.
            QuestSeen.RemoveListener(OnQuestSeen);
            NewDayStarted.RemoveListener(NewDayHandler);
            base.OnDestroy();
        }

        private void OnQuestSeen(DailyQuest dailyQuest)
        {
            CountUpdatedQuests();
        }
        
        private void NewDayHandler(int diff)
        {
            // A difference below one, including zero or a negative value, leaves every quest
            // untouched.
            if (diff < 1) return;
            // The list is copied because ReplaceQuest removes from and inserts into Quests while
            // the loop runs, so the loop never walks the collection it is changing.
            var replacementSource = new List<DailyQuest>(Quests);
            foreach (var quest in replacementSource)
            {
                // reset grades
                quest.Grade = 0;

                // backpack quests should be replaced now
                if (quest is BackPackDailyQuest)
                {
                    // The regenerated quest is injected before ReplaceQuest adds it, as happens
                    // everywhere this manager adds a quest.
                    var newQuest = DailyQuestGenerator.ReCreateQuest(quest);
                    Binder.injector.Inject(newQuest);
                    ReplaceQuest(quest, newQuest);
                }
            }
        }

        public void UpdateItemsCount()
        {
            // The list only ever grows: with a target of 5 and 3 quests, 2 are added; with 6
            // quests, all six stay.
            var target = DailyQuestGenerator.GetQuestsCount(PlayerProfile.level);
            if (quests.Count == target) return;
            if (quests.Count < target)
            {
                var count = target - quests.Count;
                AddNewQuests(count);
            }
        }

        private void ReplaceQuest(DailyQuest old, DailyQuest newone)
        {
            // Removing first gives the old position, so the new quest takes the same slot;
            // listeners then receive both quests, and the count is refreshed.
            var index = RemoveQuest(old);
            InsertQuest(newone, index);
            DailyQuestReplaced.Dispatch(old, newone);
            CountUpdatedQuests();
        }

        public bool CanClaimQuest(DailyQuest quest)
        {
            // A backpack quest can be claimed only when free storage covers the sum of its
            // resource rewards: items of 30 and 20 need 50, so 40 available returns false. Every
            // other type returns true.
            if (quest.DailyQuestType == DailyQuestType.BackPack)
            {
                var totalReward = quest.Reward.RewardItems.OfType<ResourceQuestRewardItem>().Sum(item => item.baseReward);
                var storageState = Storage.CapacityAvailable;
                return storageState >= totalReward;
            }
            return true;
        }
        
        public void AddNewQuests(int count)
        {
            // Each generated quest is injected before AddQuest; after the loop the count is
            // dispatched once and a save is requested for this frame.
            var quests = DailyQuestGenerator.Create(count);
            foreach (var quest in quests)
            {
                Binder.injector.Inject(quest);
                AddQuest(quest);
            }

            CountUpdatedQuests();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        protected override void OnQuestCompleted(BaseQuestLogic<DailyQuest, Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            // The base handling runs first, then the count is refreshed and a save is requested.
            base.OnQuestCompleted(quest);
            CountUpdatedQuests();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
        
        protected override void OnQuestTimeRunOut(BaseQuestLogic<DailyQuest, Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            // The replacement is built and placed in the old quest's slot before the base handler
            // runs with the old quest; a save is requested last.
            var dailyQuest = (DailyQuest)quest;
            var newOne = DailyQuestGenerator.ReCreateQuest(dailyQuest);
            Binder.injector.Inject(newOne);
            ReplaceQuest(dailyQuest, newOne);
            base.OnQuestTimeRunOut(dailyQuest);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        protected override void OnQuestClaimed(BaseQuestLogic<DailyQuest, Data.Quests.DailyQuest.DailyQuestData> quest)
        {
            // Builds a single reward list from the quest and grants it in one call when it is not
            // empty.
            var dailyQuest = (DailyQuest)quest;
            var reward = quest.Reward;
            // The injected clock's UTC ticks are converted to seconds at 10,000,000 ticks per
            // second, so 10,000,000 ticks gives 1.0.
            LastClaimed[dailyQuest.DailyQuestType] = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;

            var rewards = new List<Reward>();
            foreach (var r in reward.RewardItems.OfType<CurrencyQuestRewardItem>())
            {
                // Only currency items whose calculated total is above zero are granted.
                var currency = r.CalculateTotalReward();
                if (currency.Amount > 0)
                    rewards.Add(new CurrencyReward(currency, new SpendingInfo("DailyQuest", "DailyQuest")));
            }
            // Experience is added only when present and above zero, whereas every resource item
            // below is added whatever its amount.
            if (reward.experience != null && reward.experience.baseReward > 0)
                rewards.Add(new ExpReward(reward.experience.baseReward));

            foreach (var r in reward.RewardItems.OfType<ResourceQuestRewardItem>())
            {
                rewards.Add(new ResourcesReward(r.resource, r.baseReward,
                    new SpendingInfo("DailyQuest", r.resource.Id), true));
            }
            if (rewards.Any())
                Rewarder.GiveRewards(rewards.Select(r => new RewardOptions() { Reward = r, Explosion = OptionalPosition.Empty }).ToList());

            // A backpack claim stops here once rewards are given, so no analytics event, sound,
            // base claim handling, save request or recount follows.
            if (dailyQuest.DailyQuestType == DailyQuestType.BackPack)
                return;
            
            // The event carries the player level, the quest type name, and the reward's experience
            // and coins values.
            Analytics.GameEvent("DailyQuestComplete", 
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Quest Type", dailyQuest.DailyQuestType.ToString()),
                new GameEventParam("Reward XP amount", quest.Reward.experience),
                new GameEventParam("Reward Coins amount", quest.Reward.coins)
            );
            Sound.instance.Claim(1f);

            // Base claim handling runs before the save request and the recount.
            base.OnQuestClaimed(quest);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            CountUpdatedQuests();
        }

        public bool IsAvailableDailyBonus()
        {
            return LogicQuests.DailyBonus.IsAvailable();
        }

        #region IPersistent implementation
        
        /// <summary>
        /// Left empty; a quest list is generated instead by UpdateItemsCount in the load callbacks.
        /// </summary>
        void IPersistent.InitDefaultData()
        {
        }

        bool IPersistent<DailyQuestsSaveModel>.Deserialize(DailyQuestsSaveModel persistentData)
        {
            // Each saved quest is rebuilt with its own reward modifiers and injected before it is
            // added. A null quest list is replaced with an empty one on the save model.
            if (persistentData.questsData != null)
            {
                foreach (var questData in persistentData.questsData)
                {
                    var rewardVisitors = RewardModifierFactory.CreateListFor(questData);
                    var quest = DailyQuest.Create(questData, rewardVisitors);
                    Binder.injector.Inject(quest);
                    AddQuest(quest);
                }
            }
            else persistentData.questsData = new List<Data.Quests.DailyQuest.DailyQuestData>();
            
            LastClaimed = new Dictionary<DailyQuestType, double>();
            // LastClaimed then shares the save model's dictionary, or a new dictionary is stored
            // in both places; the method always returns true.
            if (persistentData.lastClaimed != null)
            {
                LastClaimed = persistentData.lastClaimed;
            }
            else 
            {
                LastClaimed = persistentData.lastClaimed = new Dictionary<DailyQuestType, double>();
            }

            return true;
        }

        DailyQuestsSaveModel IPersistent<DailyQuestsSaveModel>.Serialize()
        {
            // LastClaimed is copied, so later claims do not alter the model being written.
            return new DailyQuestsSaveModel
            {
                questsData = Quests.Select(quest => quest.Serialize()).ToList(),
                lastClaimed = LastClaimed.ToDictionary(entry => entry.Key, entry => entry.Value)
            };
        }

        void IPersistent.OnPreLoad() 
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            // After a failed load, any quests that Deserialize added are dropped and a fresh set
            // is generated.
            if (!success) quests.Clear();
            UpdateItemsCount();
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Each quest receives the elapsed time and the load moment before the list is topped
            // up.
            foreach (var quest in quests)
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            UpdateItemsCount();
        }

        void IPersistent.OnLoadSkipped()
        {
            // With no save to load, the list is filled from the generator alone.
            UpdateItemsCount();
        }
        #endregion

        public bool IsAvailableByLevel()
        {
            // With a start level of 5, level 5 gives true and level 4 gives false.
            return PlayerProfile.level >= DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
        }

        public void CountUpdatedQuests()
        {
            // Backpack quests count only when completed; other quests count when new, or when
            // completed but not yet claimed, because && binds before ||. For example, one new
            // quest, one completed unclaimed quest, one already seen claimed quest and one
            // completed backpack quest give 3.
            var counter = 0;
            foreach (var quest in Quests)
            {
                if (quest.DailyQuestType == DailyQuestType.BackPack)
                {
                    if (quest.Completed)
                        counter++;
                }
                else if (quest.IsNew || quest.Completed && !quest.Claimed)
                    counter++;
            }
            DailyQuestsCountUpdated.Dispatch(counter);
        }
    }
}
