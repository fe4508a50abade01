/*
 * Manages juice-bar order quests, each tied to a juicer visitor by JuicerId. NewQuest builds a
 * quest whose juice objectives are drawn at random, with more juice kinds allowed at higher player
 * levels. Selecting a juicer makes that juicer's quest current and shows its order.
 * TryCompleteSelectedQuest charges the order price (waived while a tutorial runs), makes the
 * juicer drink and completes the objectives; claiming later gives currency and experience, removes
 * the quest and detaches it from the juicer. Quests are saved as two flat lists, quest data and
 * objectives keyed by juicerId, and rebuilt from them on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Quests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.Quests.Juicer {
    public class JuiceQuestManager : BaseQuestManager<JuiceQuestLogic, JuiceQuestData>
        , IPersistent<JuiceQuestsSaveModel> {

        
        /// <summary>
        /// Used only as the capacity of the empty list created when a save holds no quest data.
        /// </summary>
        protected readonly static int initialQuestsCapacity = 8;
        [Inject]
        public RewardModifiersFactory<JuiceQuestLogic> RewardModifiersFactory { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public SaveRequested SaveRequested { get; set; }
        [Inject]
        public IAnalytics Analytics { get; set; }
        
        [Inject]
        public IInjectionBinder Binder { get; set; }

        /// <summary>
        /// Used without a null check on juicer selection and when the order can't be paid, so it
        /// must be assigned before either happens.
        /// </summary>
        public PresentationQuestsJuicer presenter { private get; set; }
        
        /// <summary>
        /// Raised last in OnQuestClaimed, after the quest has been removed and detached from its
        /// juicer.
        /// </summary>
        public event Action onQuestClaimed;
        
        /// <summary>
        /// Written only by OnSetSelectionEvent and acted on by TryCompleteSelectedQuest; it is null
        /// when the selected juicer has no quest.
        /// </summary>
        private JuiceQuestLogic lastSelectedQuest;
        public Priority LoadPriority { get { return Priority.High; } }
        /// <summary>
        /// The selection handler is hooked from construction and removed only in OnDestroy.
        /// </summary>
        public JuiceQuestManager() {
            SetSelectionEvent.Event += OnSetSelectionEvent;
        }

        public override void OnDestroy() {
            base.OnDestroy();
            SetSelectionEvent.Event -= OnSetSelectionEvent;
        }
        
        /// <summary>
        /// Only selecting a juicer changes the selection; deselecting it (its order icon is hidden
        /// by then) or selecting anyone else leaves lastSelectedQuest as it was.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected, bool focus) {
            if (person is PersonJuicer && selected) {
                // GetQuest returns null for a juicer without a quest, and in that case the
                // presenter is not asked to update.
                lastSelectedQuest = GetQuest(person.id);
                if (lastSelectedQuest != null) {
                    presenter.UpdateOrder(lastSelectedQuest );
                }
            }
        }
        
        /// <summary>
        /// Counts juice that accepted orders still need. Quests whose juicer no longer exists,
        /// quests still marked new, and quests whose juicer has already started drinking are
        /// skipped. Each remaining quest adds its CountJuiceInObjectives(juiceId).
        /// </summary>
        public int CountJuiceInQuests(StorableType juiceId)
        {
            int result = 0;

            foreach (var quest in Quests)
            {
                var personJuicer = PersonManager.GetPerson(quest.JuicerId) as PersonJuicer;
                if (personJuicer == null)
                {
                    continue;
                }
                if (!quest.IsNew && !personJuicer.drinkStarted)
                {
                    result += quest.CountJuiceInObjectives(juiceId);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns true only when the juicer actually started drinking. Every other path, including
        /// the one that offers to buy the shortage, returns false.
        /// </summary>
        public bool TryCompleteSelectedQuest() {
            if(lastSelectedQuest != null) {
                if (lastSelectedQuest.Completed) {
                    Debug.LogError("TryCompleteSelectedQuest : quest already completed");
                } else {
                    bool isTutorialRunning = LogicTutorial.IsAnyTutorialRunning;
                    var price = lastSelectedQuest.Order;
                    // While any tutorial runs, affordability is not checked and, further down, no
                    // money is spent.
                    if (PlayerProfile.CanSpend(price.ToItemPrice()) || isTutorialRunning) {
                        PersonJuicer personJuicer = PersonManager.GetPerson(lastSelectedQuest.JuicerId) as PersonJuicer;
                        if (personJuicer != null) {
                            int exerciseId = lastSelectedQuest.ExerciseId;
                            Exercise exercise;
                            if (DataTables.instance.exercises.TryGetValue(exerciseId, out exercise)) {
                                // Money is spent only after Drink succeeds, so a juicer who
                                // refuses to drink costs the player nothing.
                                if (personJuicer != null && personJuicer.Drink(exercise, lastSelectedQuest.DrinkSeconds)) {
                                    if (!isTutorialRunning)
                                        PlayerProfile.SpendMoney(price.ToItemPrice(), new SpendingInfo("", ""));
                                    // Completing and claiming are separate steps: rewards are
                                    // handed out later in OnQuestClaimed, not here.
                                    lastSelectedQuest.CompleteAllObjectives();
                                    return true;
                                } else {
                                    Debug.LogWarning("JuiceQuestManager : juicer can't drink");
                                }
                            } else {
                                Debug.LogErrorFormat("JuiceQuestManager : Cannot find drinking exercise with id: {0}", exerciseId);
                            }
                        } else {
                            Debug.LogError("TryCompleteSelectedQuest wrong juicer ID");
                        }
                    } else {
                        // If the player can't afford the order, the presenter is asked to offer
                        // buying the missing juices, and the method returns false.
                        presenter.BuyShortageOfJuices(lastSelectedQuest);
                    }
                }
            } else {
                Debug.LogError("TryCompleteSelectedQuest lastSelectedQuest == null");
            }
            return false;
        }
        
        /// <summary>
        /// Builds one CurrencyReward per currency reward item and one ExpReward from the base
        /// experience, and gives them in a single call. It then sends CompleteJuiceQuest, logs
        /// analytics, removes the quest, clears the quest from the juicer and finally raises
        /// onQuestClaimed.
        /// </summary>
        protected override void OnQuestClaimed(BaseQuestLogic<JuiceQuestLogic, JuiceQuestData> quest) {
            var questRewards = quest.Reward;
            JuiceQuestLogic pqLogic = quest as JuiceQuestLogic;
            List<Reward> rewardsoGive = new List<Reward>();

            foreach (CurrencyQuestRewardItem visitorQuestRewardItem in questRewards.RewardItems.OfType<CurrencyQuestRewardItem>()) {
                rewardsoGive.Add(new CurrencyReward(visitorQuestRewardItem.CalculateTotalReward(),new SpendingInfo("ClientQuest", "ClientQuest")));
            }

            rewardsoGive.Add(new ExpReward(questRewards.experience.baseReward));
            if (rewardsoGive.Any()) {
                Rewarder.GiveRewards(rewardsoGive.ToArray());
            }
            
            StaticEvent<CompleteJuiceQuest.Delegate>.Send();

            Analytics.GameEvent("Juicer Quest", new GameEventParam("Level", PlayerProfile.level),
                                                new GameEventParam("Reward Coins amount", questRewards.coins),
                                                new GameEventParam("Reward XP amount", questRewards.experience));

            // This resolves to this class's RemoveQuest(JuiceQuestLogic), which also requests a
            // save. If the juicer is gone or isn't a PersonJuicer, the next line does nothing.
            RemoveQuest(pqLogic);
            (PersonManager.GetPerson(pqLogic.JuicerId) as PersonJuicer)?.RemoveQuest();
            
            onQuestClaimed?.Invoke();
        }

        /// <summary>
        /// The player's level caps how many juices are drawn: up to level 10 one, up to 15 two, up
        /// to 20 three, above that four. Random.Range with int bounds excludes the upper bound, so
        /// at level 12 it picks 1 or 2.
        /// </summary>
        public JuiceQuestLogic NewQuest(JuiceQuestData juiceQuestData) {
            int countJuice = 0;
            if (PlayerProfile.level <= 10) {
                countJuice = 1;
            } else if (PlayerProfile.level <= 15) {
                countJuice = 2;
            } else if (PlayerProfile.level <= 20) {
                countJuice = 3;
            } else {
                countJuice = 4;
            }
            List<StorableType> result = LogicJuiceBar.GetRandomJuices(UnityEngine.Random.Range(1, countJuice + 1));
            var modifiers = RewardModifiersFactory.CreateListFor(juiceQuestData);
            // The quest receives an affordability check that calls CanSpend with false as its
            // second argument, a removal callback, and the reward modifiers built for this quest
            // data.
            JuiceQuestLogic juiceQuestLogic = new JuiceQuestLogic(juiceQuestData,
                (cost, b) => PlayerProfile.CanSpend(cost.ToItemPrice(),false),
                RemoveQuest,
                modifiers);
            // Injected before objectives are added and before the quest is inserted, so its
            // injected members are set when those steps run.
            Binder.injector.Inject(juiceQuestLogic);
            foreach (var juice in result)
            {
                JuiceQuestObjectiveData juiceQuestObjectiveData = new JuiceQuestObjectiveData
                {
                    amount = UnityEngine.Random.Range(1, 2),
                    juiceId = juice
                };
                juiceQuestLogic.AddObjective(juiceQuestObjectiveData);
            }
            
            // New quests go to index 0, ahead of existing ones.
            InsertQuest(juiceQuestLogic, 0);
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);   
            
            return juiceQuestLogic;
        }

        /// <summary>
        /// Each removal requests a save on the same frame.
        /// </summary>
        public void RemoveQuest(JuiceQuestLogic quest) {
            var juicerId = quest.JuicerId;
            base.RemoveQuest(quest);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
        
        /// <summary>
        /// Linear search that skips null entries and returns the first quest for this juicer, or
        /// null if there is none.
        /// </summary>
        public JuiceQuestLogic GetQuest(int juicerId) {
            return quests.Find(delegate(JuiceQuestLogic quest) {
                return quest != null && quest.JuicerId == juicerId;
            });
        }

        /// <summary>
        /// Works out the part of the order price the player lacks and converts it through
        /// Storage.GetExtraBucksPrice into a payable cost. Only if that spend succeeds is the
        /// missing amount credited to the player. Returns whether the purchase went through.
        /// </summary>
        public bool BuyShortageOfJuices(JuiceQuestLogic quest) {
            var orderedCost = quest.Order;
            var priceShortage = PlayerProfile.GetPriceShortage(orderedCost.ToItemPrice());
            var payableCost = Storage.GetExtraBucksPrice(priceShortage,null,true);
            if ( PlayerProfile.SpendMoney(payableCost.ToItemPrice(), new SpendingInfo("",""))) {
                PlayerProfile.AddPriceAsReward(priceShortage, new SpendingInfo("",""), true);
                return true;
            }
            return false;
        }

        #region IPersistent
        
        void IPersistent.InitDefaultData() {
        }

        /// <summary>
        /// Rebuilds each saved quest together with the objective entries that share its juicerId. A
        /// quest with juicerId -1 and no timer is logged as an error but still loaded. Always
        /// returns true.
        /// </summary>
        bool IPersistent<JuiceQuestsSaveModel>.Deserialize(JuiceQuestsSaveModel persistentData) {
            var questsData = persistentData.questsData;
            if (questsData != null) {
                foreach (var questData in questsData) {
                    if(questData.juicerId == -1 && questData.timer == null) {
                        Debug.LogError("JuiceQuestManager.IPersistent.Deserialize juicerId == -1 && timer == null");
                    }
                    var objectivesData = (from objective in persistentData.questsObjectiveData
                                               where objective.juicerId == questData.juicerId
                                              select objective.data).ToArray();
                    var modifiers = RewardModifiersFactory.CreateListFor(questData);
                    JuiceQuestLogic juiceQuestLogic = new JuiceQuestLogic(questData, objectivesData,
                        (cost, b) => PlayerProfile.CanSpend(cost.ToItemPrice(),false),
                        RemoveQuest,
                        modifiers);
                    Binder.injector.Inject(juiceQuestLogic);
                    // Each rebuilt quest is inserted at index 0, the same way new quests are.
                    InsertQuest(juiceQuestLogic, 0);
                }
                // Drops objective wrappers whose juicerId matches no saved quest, so orphaned
                // entries do not linger in the save model.
                persistentData.questsObjectiveData.RemoveAll(qo => !questsData.Any(q => q.juicerId == qo.juicerId));
            } else {
                // With no quest data, an empty list is put into the save model so later code finds
                // a non-null list.
                persistentData.questsData = new List<JuiceQuestData>(initialQuestsCapacity);
            }
            return true;
        }

        /// <summary>
        /// Flattens the quests into two lists: one data entry per quest, plus one wrapper per
        /// objective tagged with its quest's juicerId, which Deserialize uses to regroup them.
        /// </summary>
        JuiceQuestsSaveModel IPersistent<JuiceQuestsSaveModel>.Serialize()  {
            var result = new JuiceQuestsSaveModel {
                questsData = new List<JuiceQuestData>(),
                questsObjectiveData = new List<JuiceQuestsSaveModel.JuiceQuestObjectiveDataWrapper>()
            };
            foreach (JuiceQuestLogic juiceQuestLogic in Quests) {
                var juiceQuestData = juiceQuestLogic.Serialize();
                result.questsData.Add(juiceQuestData);
                foreach (JuiceQuestObjectiveLogic objective in juiceQuestLogic.Objectives) {
                    result.questsObjectiveData.Add(
                                new JuiceQuestsSaveModel.JuiceQuestObjectiveDataWrapper(juiceQuestData.juicerId,
                                            objective.GetData()));
                }
            }
            return result;
        }

        void IPersistent.OnPreLoad() {
        }

        /// <summary>
        /// On a failed load, the quests rebuilt so far are discarded.
        /// </summary>
        void IPersistent.OnLoaded(bool success) {
            if (!success) {
                quests.Clear();
            }
        }

        /// <summary>
        /// Passes the time elapsed since the save to each quest, so timed quests can catch up.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {
            foreach (var quest in quests) {
                quest.OnPostLoad(timePassedSinceSave,loadTimeUTC );
            }
        }

        void IPersistent.OnLoadSkipped() {
        }

        #endregion
    }
    
    /// <summary>
    /// OptIn serializes only members marked [JsonProperty]; this class marks none, so its computed
    /// properties are not written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JuiceQuestObjectiveLogic : BaseQuestObjectiveLogic<JuiceQuestObjectiveData> {
        

        
        /// <summary>
        /// First throws if no recipe row has this juice's id, so a missing recipe fails in the
        /// constructor.
        /// </summary>
        private JuiceRecipesTableData recipe;
        /// <summary>
        /// Reward scales with the ordered amount; for example, reward_coins 5 and amount 2 give 10
        /// coins.
        /// </summary>
        public  override int CoinsReward => recipe.reward_coins * data.amount;
        public override int ExperienceReward => recipe.reward_exp * data.amount;
        public StorableType Juice => data.juiceId;
        public int Amount => data.amount;
        public float DrinkSeconds => GetDrinkSeconds();
        public int ExerciseId => GetExerciseId();
        public int ExerciseCompleteId => GetExerciseCompleteId();
        
        
        public JuiceQuestObjectiveLogic( JuiceQuestObjectiveData data ) : base(data) {
            recipe = DataTables.instance.juiceRecipes.First(obj => obj.id==data.juiceId);
            // Forced to 1 whatever the data held, so each objective needs a single iteration.
            data.iterationsGoal = 1;
        }


        /// <summary>
        /// Drink time is the recipe time multiplied by the amount; for example, 30 seconds and
        /// amount 2 give 60 seconds. Without a recipe it logs an error and returns 1 second.
        /// </summary>
        private float GetDrinkSeconds() {
            if (recipe != null) {
                return (float)recipe.drink_time.TotalSeconds * Amount;
            } else {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            }
            return 1f;
        }

        private int GetExerciseId() {
            if (recipe != null) {
                return recipe.exercise_id;
            } else {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            }
            return 0;
        }

        private int GetExerciseCompleteId() {
            if (recipe != null) {
                return recipe.exercise_complete_id;
            } else {
                Debug.LogError("JuiceQuestObjectiveLogic recipe is null");
            }
            return 0;
        }
    }
}
