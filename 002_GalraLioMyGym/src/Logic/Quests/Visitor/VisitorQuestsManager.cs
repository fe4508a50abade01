/*
 * Creates, tracks, rewards and persists the quests that gym visitors carry. New quests are either
 * rolled at random from balance data, player level and current equipment demand, or built from
 * given objectives. Both paths attach shared reward modifiers, inject dependencies and insert the
 * quest at the front of the list. Static character events and timer, completion and claim
 * callbacks from the base manager drive progress, removal and rewards. Most changes request a save
 * on the current frame and ask the presenter to refresh. Saving flattens objectives into a list
 * keyed by visitor id, and loading regroups them by that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using static GalraLio.MyGym.Data.BalanceData.QuestsBalance;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Characters;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.View;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// Collects reward modifiers for quests of one logic type; the manager gets it by injection and
    /// asks it for a modifier array per new or loaded quest.
    /// </summary>
    public class RewardModifiersFactory<TQuestLogic>
        where TQuestLogic : IBaseQuestLogicTime
    {
        /// <summary>
        /// Returns every modifier added so far as a new array, the same set whatever quest data is
        /// passed; a later AddModifier does not change arrays already handed out.
        /// </summary>
        public IQuestRewardModifier<TQuestLogic>[] CreateListFor(BaseQuestData questData)
        {
            return list.ToArray();
        }
        
        public void AddModifier(IQuestRewardModifier<TQuestLogic> modifier)
        {
            list.Add(modifier);
        }
        
        private readonly List<IQuestRewardModifier<TQuestLogic>> list = new List<IQuestRewardModifier<TQuestLogic>>();
    }
    
    public class VisitorQuestsManager : BaseQuestManager<VisitorQuestLogic, VisitorQuestData>, IPersistent<VisitorQuestsSaveModel>
    {
        /// <summary>
        /// Filled on first read of RegenQuestSkipSettings and reused afterwards.
        /// </summary>
        private ISkipSettings cachedRegenQuestSkipSettings;
        
        [Inject] public IInjectionBinder          Binder                    { get; set; }
        [Inject] public RewardModifiersFactory<VisitorQuestLogic> VisitorRewardModifierFactory { get; set; }
        [Inject] public LogicTrainers             LogicTrainers             { get; set; }
        [Inject] public IPlayerProfileManager     PlayerProfile             { get; set; }
        [Inject] public IRoomManager              RoomManager               { get; set; }
        [Inject] public IPersonManager            PersonManager             { get; set; }
        [Inject] public IEquipmentManager         EquipmentManager          { get; set; }
        [Inject] public LogicQuests               LogicQuests               { get; set; }
        [Inject] public SaveRequested             SaveRequested             { get; set; }
        [Inject] public IAnalytics                Analytics                 { get; set; }
        [Inject] public   GameStarted             GameStarted               { get; set; }

        /// <summary>
        /// Only this class reads the presenter; the event handlers and load callbacks below call it
        /// directly, so it must be assigned before those fire.
        /// </summary>
        public PresentationQuestsVisitor presenter { private get; set; }

        public Priority LoadPriority { get { return Priority.High; } }
        
        public ISkipSettings RegenQuestSkipSettings
        {
            get
            {
                // Builds the skip settings from the balance table once, then keeps returning the
                // cached instance.
                return cachedRegenQuestSkipSettings ?? (cachedRegenQuestSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Quests.VisitorQuests.regenQuestSkipSettings));
            }
        }

        /// <summary>
        /// Read once in the constructor, so balance values changed later in DataTables are not seen
        /// by this manager.
        /// </summary>
        private readonly VisitorQuestBalance balance;

        public VisitorQuestsManager()
        {
            balance = DataTables.instance.balanceData.Quests.VisitorQuests;
            // Static event subscriptions keep this manager reachable until OnDestroy removes the
            // same three handlers.
            EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnPersonDeathEvent;
            EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
            EventSystem.StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Data.Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterFinishingExerciseEvent;
        }

        public override void Start()
        {
            base.Start();
            // The listener is added in Start rather than the constructor because GameStarted is an
            // injected property and is not set during construction.
            GameStarted.AddListener(OnGameStarted);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnPersonDeathEvent;
            EventSystem.StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;
            EventSystem.StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Data.Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterFinishingExerciseEvent;
        }

        public VisitorQuestLogic NewVisitorQuest(VisitorQuestData visitorQuestData)
        {
            // Uses the player's current level as the level that gates objective count, objective
            // kind and iteration ranges.
            return GenerateRandomQuest(visitorQuestData, PlayerProfile.level);    
        }
        
        /// <summary>
        /// Removes the quest through the base manager, then requests an immediate save and a view
        /// refresh; timed-out quests also go through here.
        /// </summary>
        public void RemoveQuest(VisitorQuestLogic quest)
        {
            int characterId = quest.VisitorId;
            base.RemoveQuest(quest);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
			presenter?.ScheduleUpdateView();
        }

        /// <summary>
        /// Registered as each inserted quest's RemoveObjectives_Callback. It empties the objectives
        /// but keeps the quest in the list, then saves and refreshes.
        /// </summary>
        private void OnRemoveObjectives(VisitorQuestLogic quest)
        {
            int characterId = quest.VisitorId;
            quest.Objectives.Clear();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
			presenter?.ScheduleUpdateView();
		}
        
        public VisitorQuestLogic GetVisitorQuest(int characterId)
        {
            // List.Find returns the first quest with that visitor id, or null when none matches.
            VisitorQuestLogic quest = quests.Find(q => q.VisitorId == characterId);
            return quest;
        }
        
        public int CountQuestWithSimpleExercises()
        {
            int countQuests = 0;

            foreach (var quest in Quests)
            {
                if (quest.IsSimpleExcercises)
                {
                    countQuests++;
                }
            }

            return countQuests;
        }
        
        /// <summary>
        /// True as soon as one quest has both simple exercises and simple equipment; false for an
        /// empty list.
        /// </summary>
        public bool AvailableQuestWith_SimpleExeOnSimpleEquip()
        { 
            foreach (var quest in Quests)
            {
                if (quest.IsSimpleExcercises && quest.IsSimpleEquipment)
                {
                    return true;
                }
            }
			return false;
        }
        
        /// <summary>
        /// Counts training equipment with this id in any room, passing the listed states as
        /// exclusions, so only units in none of those states are counted.
        /// </summary>
        private int GetEquipNotAssemblingCount(int equipId)
        {
            EquipmentState[] excludeStates = { EquipmentState.Broken, EquipmentState.Idle, EquipmentState.Locked, EquipmentState.Repairing, EquipmentState.ShopMode, EquipmentState.Waiting, EquipmentState.Working, EquipmentState.WorkPending, };
            int resultCount = EquipmentManager.GetEquipmentsCount(equipId, EstateType.Subtype.Training, RoomType.UNDEFINED, null, excludeStates);
            return resultCount;
        }
        
        private int GetVisitorsCountWantingThisEquip(int equipId)
        {
            // Counts quests that still have an unfinished exercise on this equipment id.
            return Quests.Count(q => q.HasUncompletedExerciseOnEquipment(equipId));
        }

        /// <summary>
        /// Lets equipment through while demand is at most one more than the counted units: with 2
        /// units, 3 wanting visitors pass and a 4th does not.
        /// </summary>
        private bool IsEquipmentRelevant(EstateType equip)
        {
            int notAssemblingCount = GetEquipNotAssemblingCount(equip.id);
            int visitorsCount      = GetVisitorsCountWantingThisEquip(equip.id);
            return visitorsCount <= notAssemblingCount + 1;
        }

        public VisitorQuestLogic GenerateRandomQuest(VisitorQuestData visitorQuestData, int levelAccess)
        {
            // At most two quests with simple exercises means new exercises may still be simple;
            // this flag goes to GetRandomExercise.
            bool makeSimpleEquipment = CountQuestWithSimpleExercises() <= 2;
            // Complex equipment is requested only when no existing quest already pairs simple
            // exercises with simple equipment.
            bool makeComplexEquipment = !AvailableQuestWith_SimpleExeOnSimpleEquip();

            var rewardModifiers = VisitorRewardModifierFactory.CreateListFor(visitorQuestData);
            var quest = new VisitorQuestLogic(visitorQuestData, rewardModifiers);
            // Injected before objectives are added so that the quest's injected members are set
            // when AddObjective and later callbacks run.
            Binder.injector.Inject(quest, false);
            
            int objectivesCount = RandomObjectivesCount(levelAccess);
            // Random.value lies in 0..1, so a chance of 0.25 passes about one roll in four; the
            // level gate must also hold.
            bool isSportsmanCreationReady = UnityEngine.Random.value <= balance.sportsmanCreationChance && PlayerProfile.level >= balance.sportsmanCreationStartLevel;
            // Becoming a sportsman also needs the sport club room to be expanded at least once;
            // the log below checks only the roll and level.
            quest.ShouldBecomeSportsman = isSportsmanCreationReady && RoomManager.Get<SportClubRoom>().ExpandLevel > 0;

            // One piece of equipment is picked per objective and indexed by objective number
            // below, filtered by IsEquipmentRelevant.
            List<EstateType> equipment = LogicQuests.exerciseEquipSelector.GetRandomEquipment(PlayerProfile.level, makeComplexEquipment, IsEquipmentRelevant, objectivesCount);
            
            for (int i = 0; i < objectivesCount; ++i)
            {
                var objective = new VisitorQuestObjectiveData();
                
                // The integer Range excludes its upper bound, so the roll is 1..99.
                int objectiveType = UnityEngine.Random.Range(1, 100);
                if (levelAccess < balance.statsObjectiveFromLevel)
                {
                    // Below the stats level the roll is pinned to 1, the lowest value, so the
                    // objective becomes an exercise whenever exerciseProbability is at least 1.
                    objectiveType = 1;
                }
                
                if (objectiveType <= balance.exerciseProbability)
                {
                    objective.type = VisitorQuestType.Exercise;
                    // Only exercise objectives use equipment[i]; a stats objective leaves its slot
                    // unused.
                    objective.exercise = LogicQuests.exerciseEquipSelector.GetRandomExercise(PlayerProfile.level, equipment[i], makeSimpleEquipment);
                    objective.iterationsGoal = RandomExerciseIterations(levelAccess);
                }
                else
                {
                    objective.type = VisitorQuestType.Stats;
                    objective.exerciseType = LogicQuests.exerciseEquipSelector.GetRandomExerciseType(PlayerProfile.level);
                    // The upper bound is exclusive: level 12 gives Ceiling(2.4) = 3, so the
                    // coefficient is 1 or 2; for levels 1..5 both bounds are 1 and Unity returns
                    // 1.
                    int priceCoefficient = UnityEngine.Random.Range(1, (int)Math.Ceiling(levelAccess * 0.2));
                    // Scales the iteration roll: level 12 with coefficient 2 and a roll of 3 gives
                    // a goal of 6.
                    objective.iterationsGoal = priceCoefficient * RandomExerciseTypeIterations(levelAccess);
                }
                
                quest.AddObjective(objective);
            }
            
            if (isSportsmanCreationReady)
            {
                Debug.LogFormat("Visitor {0} will became a sportsmen!", visitorQuestData.visitorId);
            }
            
            // Inserted only after all objectives are added; InsertQuest also wires the
            // objective-removal callback.
            InsertQuest(quest);

	        SaveRequested.Dispatch(SaveType.OnThisFrame);
			presenter?.ScheduleUpdateView();
	        
	        return quest;
        }
        
        /// <summary>
        /// Adds the given objectives in order with no random rolls and no sportsman flag. It
        /// refreshes the view but requests no save.
        /// </summary>
        public VisitorQuestLogic GeneratePredefinedQuest(VisitorQuestData visitorQuestData, List<VisitorQuestObjectiveData> objectives)
        {
            var rewardModifiers = VisitorRewardModifierFactory.CreateListFor(visitorQuestData);
            var quest = new VisitorQuestLogic(visitorQuestData, rewardModifiers);
            Binder.injector.Inject(quest, false);
            
            foreach (VisitorQuestObjectiveData objectiveData  in objectives)
            {
                quest.AddObjective(objectiveData);
            }

            InsertQuest(quest);
            presenter?.ScheduleUpdateView();
            
            return quest;
        }
        
        private void OnCharacterFinishingExerciseEvent(Person person, Equipment equipment, Data.Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // Only visitors carry visitor quests; a visitor without a quest is skipped through the
            // null-conditional call.
            if (person is PersonVisitor visitor)
            {
                var quest = visitor.visitorQuest;
                // The equipment's upgrade level is passed along so the quest can weigh the
                // finished step by it.
                quest?.CompleteStep(exercise, equipment.upgradeLevel);
            }
        }
        
        private int RandomObjectivesCount(int levelAccess)
        {
            // Up to max_1_objectiveToLevel every quest gets exactly one objective.
            if (levelAccess <= balance.max_1_objectiveToLevel)
            {
                return 1;
            }

            // The roll is 1..99 and is split by cumulative thresholds: with thresholds 50 and 30,
            // rolls 1..50 give 1, 51..80 give 2 and 81..99 give 3.
            int rnd                = UnityEngine.Random.Range(1, 100);
            int randomObjectsCount = 1;
            if (rnd <= balance.objectiveCountPercentThreshold_1)
            {
                randomObjectsCount = 1;
            }
            else
            if (rnd <= balance.objectiveCountPercentThreshold_1 + balance.objectiveCountPercentThreshold_2)
            {
                randomObjectsCount = 2;
            }
            else
            {
                randomObjectsCount = 3;
            }
			
            if (levelAccess <= balance.max_2_objectivesToLevel)
            {
                // Up to max_2_objectivesToLevel a roll of 3 is capped to 2.
                randomObjectsCount = Mathf.Min(randomObjectsCount, 2);
            }
			
            return randomObjectsCount;
        }
        
        private int RandomExerciseTypeIterations(int levelAccess)
        {
            // Level 1 always gets one iteration; other levels use the shared exercise ranges.
            if (levelAccess == 1)
            {
                return 1;
            }

            return RandomExerciseIterations(levelAccess);
        }

        private int RandomExerciseIterations(int levelAccess)
        {
            // Levels below 8 keep multiplier 1, so they always get one iteration.
            int maxIterationsMultiplier = 1;
            if (levelAccess >= 8 && levelAccess <= 11)
            {
                maxIterationsMultiplier = 2;
            }
            else
            if (levelAccess >= 12 && levelAccess <= 18)
            {
                maxIterationsMultiplier = 3;
            }
            else
            if (levelAccess >= 19 && levelAccess <= 24)
            {
                maxIterationsMultiplier = 4;
            }
            else
            if (levelAccess >= 25 && levelAccess <= 30)
            {
                maxIterationsMultiplier = 5;
            }
            else
            if (levelAccess >= 31)
            {
                maxIterationsMultiplier = 6;
            }
            
            // The exclusive upper bound makes the result 1..multiplier: level 15 has multiplier 3
            // and yields 1, 2 or 3.
            return UnityEngine.Random.Range(1, maxIterationsMultiplier + 1);
        }
        
        private void OnCharacterEnteredRoomEvent(Person person)
        {
            presenter.ScheduleUpdateView();
        }

        private void OnPersonDeathEvent(int id)
        {
            presenter.ScheduleUpdateView();
        }

        /// <summary>
        /// A timed-out quest is removed outright, which also saves and refreshes; a quest of
        /// another type is ignored.
        /// </summary>
        protected override void OnQuestTimeRunOut(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            var time       = quest as VisitorQuestLogic;
            if (time != null) RemoveQuest(time);
        }
        
        protected override void OnQuestCompleted(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            // The base handling runs first, then the view refresh, analytics and save.
            base.OnQuestCompleted(quest);
            
            Debug.Log(">>> VisitorQuestsManager.OnQuestCompleted");
            presenter.ScheduleUpdateView();
            
            // Analytics reports base and bonus-maximum amounts separately, not the amount finally
            // granted on claim.
            var rewards = quest.Reward;
            VisitorQuestLogic visitorQuest = (VisitorQuestLogic) quest;
            
            Analytics.GameEvent("VisitorQuestComplete",
                new GameEventParam("Level",                PlayerProfile.level),
                new GameEventParam("Reward Coins amount",  rewards.coins.BaseReward),
                new GameEventParam("Reward Coins amount bonus", rewards.coins.BonusMaxReward),
                new GameEventParam("Reward XP amount",     rewards.experience.baseReward),
                new GameEventParam("Reward XP amount bonus", rewards.experience.bonusMaxReward),
                new GameEventParam("Reward Sportsmen",     visitorQuest.ShouldBecomeSportsman ? "yes" : "no")
                );
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        protected override void OnQuestClaimed(BaseQuestLogic<VisitorQuestLogic, VisitorQuestData> quest)
        {
            if (quest is VisitorQuestLogic)
            {
                var visitorQuest = quest as VisitorQuestLogic;
                var visitor      = PersonManager.GetPerson(visitorQuest.VisitorId);
                var rewards      = quest.Reward;
				
                List<Reward> totalRewards = new List<Reward>();

                foreach (var currencyRewardItem in rewards.RewardItems.OfType<CurrencyQuestRewardItem>())
                {
                    // A visitor who becomes a sportsman gives up the coin reward; every other
                    // currency item is always granted at its calculated total.
                    if (!visitorQuest.ShouldBecomeSportsman || currencyRewardItem.BaseReward.Type != CurrencyType.Coins)
                    {
                        totalRewards.Add(new CurrencyReward(currencyRewardItem.CalculateTotalReward(),
                                                            new SpendingInfo("ClientQuest", "ClientQuest"), false));
                    }
                }

                // Experience is paid as base plus the full bonus maximum, and skipped when that
                // sum is zero or less.
                int totalExpReward = rewards.experience.baseReward + rewards.experience.bonusMaxReward;
                if (totalExpReward > 0)
                {
                    totalRewards.Add(new ExpReward(totalExpReward));
                }

                // The claim event is sent, then the visitor quits, then the train event fires. The
                // rewards are granted after the sound, all before the base claim handling and the
                // save.
                EventSystem.StaticEvent<VisitorQuestClaimedRequest.Delegate, Person>.Send(visitor);
                visitor.Quit();
                EventSystem.StaticEvent<TrainVisitor.Delegate>.Send();
                Sound.instance.Claim();
                
                if (totalRewards.Any())
                {
                    Rewarder.GiveRewards(totalRewards.ToArray());
                }
            }
            base.OnQuestClaimed(quest);

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        protected override void InsertQuest(VisitorQuestLogic quest, int index = 0)
        {
            // Always inserts at the front whatever index is passed, so the newest quest comes
            // first.
            base.InsertQuest(quest, 0);
            // Set on every insert path (random, predefined and loaded), so clearing any quest's
            // objectives saves and refreshes.
            quest.RemoveObjectives_Callback = OnRemoveObjectives;
        }

        void IPersistent.InitDefaultData()
        {

        }

        bool IPersistent<VisitorQuestsSaveModel>.Deserialize(VisitorQuestsSaveModel persistentData)
        {
            if(persistentData.questsData != null)
            {
                foreach (VisitorQuestData questData in persistentData.questsData)
                {
                    // A quest with visitor id -1 and no timer is logged as an error but is still
                    // rebuilt and inserted.
                    if(questData.visitorId == -1 && questData.timer == null)
                    {
                        Debug.LogError("VisitorQuestManager.IPersistent.Deserialize visitorId == -1 && timer == null");
                    }
                    //createQuest
                    var objectives = persistentData
                        .questsObjectiveData
                        .Where(objective => objective.visitorId == questData.visitorId)
                        .Select(objective => objective.data)
                        .ToArray();
                    var rewardModifiers = VisitorRewardModifierFactory.CreateListFor(questData);
                    VisitorQuestLogic questLogic = new VisitorQuestLogic(questData, objectives, rewardModifiers);
                    Binder.injector.Inject(questLogic, false);
                    
                    InsertQuest(questLogic);
                }
                
                // Drops saved objective entries whose visitor id matches no loaded quest.
                persistentData.questsObjectiveData.RemoveAll(qo => persistentData.questsData.All(q => q.visitorId != qo.visitorId));
            }
            else
            {
                // A save without quest data gets an empty list, and no quests are created.
                persistentData.questsData = new List<VisitorQuestData>();
            }

            // Returns true on every path, whether quests were loaded or not.
            return true;
        }

        VisitorQuestsSaveModel IPersistent<VisitorQuestsSaveModel>.Serialize()
        {
            VisitorQuestsSaveModel persistentData = new VisitorQuestsSaveModel()
                {questsData = new List<VisitorQuestData>(), questsObjectiveData = new List<VisitorQuestsSaveModel.VisitorQuestObjectiveDataWrapper>()};
            
            foreach (VisitorQuestLogic questLogic in Quests)
            {
                VisitorQuestData questData = questLogic.Serialize();
                persistentData.questsData.Add(questData);
                
                foreach (VisitorQuestObjectiveLogic objective in questLogic.Objectives)
                {
                    // Each objective is stored with its quest's visitor id, the key Deserialize
                    // uses to regroup objectives.
                    persistentData.questsObjectiveData.Add(new VisitorQuestsSaveModel.VisitorQuestObjectiveDataWrapper(questData.visitorId, objective.GetData()));
                }
            }

            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {

        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
            {
                // A failed load discards any quests already inserted during Deserialize.
                quests.Clear();
            }
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var quest in quests)
            {
                // Each quest gets the elapsed time and load moment, for example to advance its
                // timer across the time away.
                quest.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }
			presenter.ScheduleUpdateView();
        }

        void IPersistent.OnLoadSkipped()
        {
            presenter.ScheduleUpdateView();
        }

        private void OnGameStarted(bool isInitialSave)
        {
            presenter.ScheduleUpdateView();
        }
    }
}
