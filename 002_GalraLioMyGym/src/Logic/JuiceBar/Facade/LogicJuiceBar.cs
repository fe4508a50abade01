/*
 * Runs the juice bar feature: the player spends fruit to queue juice orders whose timers run one
 * after another, claims juices into storage, buys extra order slots with bucks, and harvests fruit
 * trees that regrow over time. Subscribe loads the recipe table and hooks room-unlock, level-up
 * and person events, and Start sets the room name that the feature check and the person handlers
 * compare against. Saved data goes through the IPersistent methods: OnLoaded rebuilds order and
 * tree logic objects from JuiceBarSaveModel, and OnPostLoad advances their timers by the time
 * since the save. A per-frame coroutine keeps trees regrowing, and UI updates go out through epm
 * and the public events.
 */
using Logic.FacadesBase;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Storables.Resources.Instances;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.JuiceBar.Facade
{
    /// <summary>
    /// Game system which allows produce juices in room "Juice Bar" before clients visit this room.
    /// Client need make order and later he can take the juice if the juice will be ready.
    /// </summary>
    public class LogicJuiceBar: LogicComponent<PresentationJuiceBarBase, LogicJuiceBar>, IPersistent<JuiceBarSaveModel>
    {
        public event OnJuiceConsumeStarted OnJuiceConsumeStarted;
        public event OnJuiceConsumeEnded OnJuiceConsumeEnded;
        public event Action onJuiceAddInOrder;
        public event Action onJuiceOrderClaim;
        /// <summary>
        /// Raised by CollectFruitsFromTree with the tree name and the number of fruits collected,
        /// and only when that number is above zero.
        /// </summary>
        public event Action<string, int> onFruitCollected;

        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IStorage Storage { get; set; }

        /// <summary>
        /// Live order queue, one JuiceOrderLogic per saved JuiceOrder in data.orders; AddToOrders
        /// and OnLoaded keep it sorted, and ClaimOrder removes entries by index.
        /// </summary>
        public List<JuiceOrderLogic> Orders { get; } = new List<JuiceOrderLogic>(16);
        /// <summary>
        /// Keyed by FruitTreeDefinition.name and filled once by PrepareTreesData, so a tree missing
        /// from the definitions table is unknown to every lookup here.
        /// </summary>
        public Dictionary<string, FruitTreeLogic> FruitTrees { get; } = new Dictionary<string, FruitTreeLogic>(16);
        /// <summary>
        /// Lowest recipe level in the table, set in Subscribe.
        /// </summary>
        public int levelMin { get; private set; }

        /// <summary>
        /// Built fresh on each read, so callers may change the returned list without touching any
        /// shared state.
        /// </summary>
        public List<StorableType> availableJuices => GetAvailableJuices();
        public List<StorableType> availableFruits => GetAvailableFruits();
        /// <summary>
        /// Current order capacity from save data; Make refuses new orders once Orders.Count reaches
        /// it, and OnOrderSlotUnlockClick raises it by one per purchase.
        /// </summary>
        public int orderSlotsAvailable => data.orderSlotsAvailable;

        /// <summary>
        /// Recomputed on every read from room state and player level, so its result can change
        /// between two calls in the same frame.
        /// </summary>
        public CanUseFeatureResult CanUseMyFeature => GetCanUseMyFeature();

        public JuiceQuestManager questManager => LogicQuests.juiceQuests;

        public string RoomName => roomName;

        /// <summary>
        /// Built on first read from the balance table and cached, so later balance changes are not
        /// seen until this object is recreated.
        /// </summary>
        public ISkipSettings JuicerOrderSkipSettings => cachedJuicerOrderSkipSettings ?? (
            cachedJuicerOrderSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.JuiceBar.juiceOrderSkipSettings));

        public ISkipSettings FruitTreeSkipSettings => cachedFruitTreeSkipSettings ?? (
            cachedFruitTreeSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.JuiceBar.fruitTreeSkipSettings));

        /// <summary>
        /// An order counts as uncollected once its timer has reached zero; orders with more time
        /// left are excluded.
        /// </summary>
        public List<StorableType> UncollectedJuices => Orders.Where(order => order.Time.SecondsToFinish <= 0).Select(order => order.Type).ToList();

        public Priority LoadPriority => Priority.Simple;

        /// <summary>
        /// Whole persisted state of the feature; Deserialize, InitDefaultData and the null checks
        /// in OnLoaded replace it, and Serialize hands it back as is.
        /// </summary>
        JuiceBarSaveModel data = new JuiceBarSaveModel();

        /// <summary>
        /// Juice recipes
        /// </summary>
        JuiceRecipesTableData[] juiceRecipes;

        ISkipSettings cachedJuicerOrderSkipSettings;
        ISkipSettings cachedFruitTreeSkipSettings;

        /// <summary>
        /// Stays null until Start runs; GetCanUseMyFeature treats a null name as
        /// AvailableForUnlock.
        /// </summary>
        string roomName;

        protected override void Subscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Subscribe(presentationJuiceBar);

            juiceRecipes = DataTables.instance.juiceRecipes;
            // Enumerable.Min throws on an empty sequence, so at least one recipe row must exist by
            // the time Subscribe runs.
            levelMin = DataTables.instance.juiceRecipes.Min(item => item.level);

            RoomManager.OnRoomUnlockComplete += OnRoomUnlockComplete;
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Event += OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event += OnCharacterSwitchExerciseEvent;
        }

        /// <summary>
        /// Mirrors Subscribe handler for handler so the static events hold no reference to this
        /// object after it is released.
        /// </summary>
        protected override void Unsubscribe(PresentationJuiceBarBase presentationJuiceBar)
        {
            base.Unsubscribe(presentationJuiceBar);

            RoomManager.OnRoomUnlockComplete -= OnRoomUnlockComplete;
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUpEvent;
            StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Event -= OnCharacterTransferEvent;
            StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Event -= OnCharacterSwitchExerciseEvent;
        }

        protected override void Start()
        {
            base.Start();

            roomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);
        }

        /// <summary>
        /// Checks run in a fixed order: no room name gives AvailableForUnlock; a room already
        /// expanded (ExpandLevel not 0) gives CanUse; a room with an active skip gives Pending; a
        /// player at or above the next expand level gives AvailableForUnlock; otherwise
        /// LockedNeededLevel with that level.
        /// </summary>
        CanUseFeatureResult GetCanUseMyFeature()
        {
            if (roomName == null)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
            }

            Room room = RoomManager.Get<JuiceBarRoom>();
            if (room.ExpandLevel != 0)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
            }

            ISkippable skippableRoom = room.Skippable;
            // A skip mode other than None means the room build is still in progress, so the
            // feature is reported as Pending rather than unlockable.
            if (skippableRoom != null && skippableRoom.SkipMode != SkipMode.None)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);
            }

            int unlockLevel = RoomManager.Get(RoomType.JuiceBar).GetNextExpandLevel();
            if (this.PlayerProfile.level >= unlockLevel)
            {
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
            }

            return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, unlockLevel);
        }

        /// <summary>
        /// Draws juices without replacement, so no juice appears twice. With three available juices
        /// and count 5, the loop picks three, finds the list empty on the fourth pass and returns
        /// those three.
        /// </summary>
        public List<StorableType> GetRandomJuices(int count = 1)
        {
            var juiceList = availableJuices;
            var list = new List<StorableType>();

            for (int i = 0; i < count; i++)
            {
                if (juiceList.Count > 0)
                {
                    var juice = juiceList[UnityEngine.Random.Range(0, juiceList.Count)];

                    list.Add(juice);
                    juiceList.Remove(juice);
                }
                else
                {
                    return list;
                }
            }

            return list;
        }

        /// <summary>
        /// A juice is needed only when quests ask for more than storage plus queued orders will
        /// supply. Example: quests need 3, storage holds 1 and 1 order is queued, so 3 &gt; 2 gives
        /// true; with 2 queued, 3 &gt; 3 gives false.
        /// </summary>
        public bool IsJuiceNeeded(StorableType juiceId)
        {
            int potentiallyAvailable = Storage.GetResourcesCount(juiceId);
            int needed = questManager.CountJuiceInQuests(juiceId);
            int consuming = Orders.Where(o => o.Type == juiceId).Count();
            bool isNeeded = needed > potentiallyAvailable + consuming;
            return isNeeded;
        }

        /// <summary>
        /// Returns false without side effects for a null recipe or a full queue. When the player
        /// cannot pay, it hands the recipe to epm.BuyShortageOfFruits and still returns false, so
        /// no order is made on that path.
        /// </summary>
        public bool Make(JuiceRecipesTableData recipe)
        {
            if (recipe == null)
            {
                Debug.LogError("recipe is NULL");
                return false;
            }

            if (Orders.Count >= this.data.orderSlotsAvailable)
            {
                return false;
            }

            var costData = recipe.cost;

            if (this.PlayerProfile.CanSpend(costData.ToItemPrice()))
            {
                this.PlayerProfile.SpendMoney(costData.ToItemPrice(), new SpendingInfo("Juice", recipe.loc_id));
                AddToOrders(recipe);

                return true;
            }
            else
            {
                epm.BuyShortageOfFruits(recipe);
                return false;
            }
        }

        /// <summary>
        /// Charges the bucks price of the missing fruit, grants that shortage as fruit, then spends
        /// the full recipe cost and queues the order. If the bucks charge fails, nothing is granted
        /// or spent and it returns false. Unlike Make, it does not check the number of free order
        /// slots.
        /// </summary>
        public bool BuyShortageOfFruits(JuiceRecipesTableData recipe)
        {
            var costData = recipe.cost;

            var shortage = PlayerProfile.GetPriceShortage(costData.ToItemPrice());
            var bucksPrice = Storage.GetExtraBucksPrice(costData.ToItemPrice());

            if (PlayerProfile.SpendMoney(bucksPrice.ToItemPrice(), new SpendingInfo("Fruits", "BuyWithBucks")))
            {
                // The shortage must be granted before the recipe cost is spent, or the second
                // SpendMoney would run against a stock still short of fruit.
                PlayerProfile.AddPriceAsReward(shortage, new SpendingInfo("Fruits", "BuyWithBucks"), true, false);
                PlayerProfile.SpendMoney(costData.ToItemPrice(), new SpendingInfo("Juice", recipe.loc_id));
                AddToOrders(recipe);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes on adding juice order slot button click.
        /// </summary>
        public void OnOrderSlotUnlockClick()
        {
            // Slot purchases are ignored while any tutorial runs.
            if (LogicTutorial.IsAnyTutorialRunning)
            {
                return;
            }

            var costData = new Cost(Cost.CostType.BucksOnly, GetOrderUnlockCost());
            // The spending label names the slot being bought, one past the current count, so with
            // 3 slots it reads Slot_4 and costs GetOrderUnlockCost() = 30 bucks.
            if (this.PlayerProfile.SpendMoney(costData.ToItemPrice(), new SpendingInfo("JuiceBarSlot", "Slot_" + (data.orderSlotsAvailable + 1))))
            {
                data.orderSlotsAvailable++;

                epm.UpdateMakeJuice();
            }
        }

        /// <summary>
        /// IndexOf returns -1 for an order not in the queue, and the short-circuit then returns
        /// false without calling the index overload.
        /// </summary>
        public bool ClaimOrder(JuiceOrderLogic juiceOrderLogic)
        {
            int idx = Orders.IndexOf(juiceOrderLogic);
            return idx >= 0 && ClaimOrder(idx);
        }

        /// <summary>
        /// Returns a null Task, not a finished one, when the index is at or past the end of the
        /// queue or the order has no timer, so callers must check for null before awaiting.
        /// </summary>
        public Task<SkipResult> TrySkipAsync(int index)
        {
            if (index >= Orders.Count)
                return null;

            var order = Orders[index];

            if (order.Time == null)
                return null;

            return order.TrySkipAsync();
        }

        /// <summary>
        /// Claims one juice into storage. It refuses while storage is full, except during a
        /// tutorial, and reports the full storage through StorageIsFull. It does not check that the
        /// order is finished: claiming an unfinished order ends it early.
        /// </summary>
        public bool ClaimOrder(int idx)
        {
            if (Storage.IsFull && !LogicTutorial.IsAnyTutorialRunning)
            {
                StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
                return false;
            }

            if (idx >= Orders.Count)
                return false;

            var order = Orders[idx];

            if (order.Time == null)
                return false;

            // Orders run back to back (see AddToOrders), so every timer is advanced by the claimed
            // order's remaining time. Example: orders with 10 s and 40 s left; claiming the first
            // moves the second to 30 s, keeping the queue chained.
            var timeToSkip = order.Time.SecondsToFinish;

            foreach (var orderLogic in Orders)
                orderLogic.Time.FastForward(timeToSkip);

            Rewarder.GiveReward(new ResourcesReward(order.Type, 1, new SpendingInfo("Juice", "ClaimOrder")));

            StaticEvent<MakeJuice.Delegate, StorableType>.Send(order.Type);

            // The entry is removed from Orders before Cleanup gets the saved list, so the index
            // refers to the same order in both steps.
            Orders.RemoveAt(idx);
            order.Cleanup(data.orders);

            onJuiceOrderClaim?.Invoke();

            return true;
        }

        /// <summary>
        /// Counts juicer persons in this room that are not leaving or dead, leaving out those still
        /// in the queue; GetCurrentClientsCount counts the same set including queued ones. Both
        /// return 0 until the feature is usable.
        /// </summary>
        public int GetEnteredClientsCount()
        {
            if (CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse)
            {
                return 0;
            }

            return PersonManager.persons.Values.Count(x => x is PersonJuicer &&
                x.roomName == roomName &&
                x.isNotLeavingOrDead &&
                x.state != Data.Person.PersonState.InQueue);
        }

        public int GetCurrentClientsCount()
        {
            if (CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse)
            {
                return 0;
            }

            return PersonManager.persons.Values.Count(x => x is PersonJuicer &&
                x.roomName == roomName &&
                x.isNotLeavingOrDead);
        }

        /// <summary>
        /// Capacity is the number of juice-bar equipment pieces that meet their level requirement
        /// and could be used; it is 0 until the feature is usable.
        /// </summary>
        public int GetMaxClientsCount()
        {
            if (CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse)
            {
                return 0;
            }

            return EquipmentManager.Equipments.Values.Count(x => x.roomName == RoomType.JuiceBar && x.meetsLevelRequirement && x.isPotentiallyAvailableForUse);
        }

        /// <summary>
        /// Unlocks fruit tree by paying bucks.
        /// </summary>
        public bool TryUnlockTree(string fruitTreeName, bool spendBucksIfNecessary)
        {
            // Returns false both when the feature is not usable and when the name is unknown; only
            // the unknown-name case logs a warning.
            if (CanUseMyFeature.CanUse)
            {
                if (FruitTrees.TryGetValue(fruitTreeName, out FruitTreeLogic fruitTreeLogic))
                {
                    return fruitTreeLogic.TryToUnlock(spendBucksIfNecessary);
                }
                else
                {
                    Debug.LogWarningFormat("Logic error: Cannot find Fruit tree (or its definition) with name '{0}'.", fruitTreeName);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when the feature is not usable or the tree name is unknown, which callers can
        /// tell apart from 0 meaning nothing was ready to collect.
        /// </summary>
        public int CollectFruitsFromTree(string fruitTreeName)
        {
            var result = CanUseMyFeature;

            if (result.CanUse && FruitTrees.TryGetValue(fruitTreeName, out FruitTreeLogic fruitTreeLogic))
            {
                int countCollectedSuccessfully = fruitTreeLogic.CollectFruits();
                if (countCollectedSuccessfully > 0)
                {
                    this.onFruitCollected?.Invoke(fruitTreeName, countCollectedSuccessfully);
                }

                return countCollectedSuccessfully;
            }

            return -1;
        }

        /// <summary>
        /// Called after load, when small portion of orders need to be reordered
        /// </summary>
        public void CalcOrders()
        {
            // An empty queue needs no ordering, and Orders[0] below would throw on it.
            if (Orders.Count < 1)
            {
                return;
            }

            bool toSort = false;

            float seconds = Orders[0].Time.SecondsToFinish;
            foreach (var item in Orders)
            {
                // Sorting is triggered when remaining time drops between neighbours or when a
                // finished order (0 s or less) is followed by an unfinished one. Example: [5, 3]
                // sorts, [0, 4] sorts, [2, 4] is left alone.
                if (seconds > item.Time.SecondsToFinish || seconds <= 0f && item.Time.SecondsToFinish > 0)
                {
                    toSort = true;
                    break;
                }

                seconds = item.Time.SecondsToFinish;
            }

            if (toSort)
            {
                Orders.InsertionSort();
            }
        }

        /// <summary>
        /// Price grows by 15 bucks per slot beyond the second, with a floor of 15: 1 or 2 slots
        /// cost 15, 3 slots cost 30, 4 slots cost 45.
        /// </summary>
        public int GetOrderUnlockCost()
        {
            return Mathf.Max(1, orderSlotsAvailable - 1) * 15;
        }

        /// <summary>
        /// Selects fruit tree in UI.
        /// </summary>
        public void SelectFruitTreeByIndex(int index)
        {
            epm.SelectFruitTreeByIndex(index);
        }

        #region Menu control
        public void ShowMakeJuiceUI()
        {
            epm.ShowMakeJuiceUI();
        }
        #endregion

        #region Load-Save

        /// <summary>
        /// A null save model makes this report failure; OnLoaded later replaces the null with a
        /// fresh model.
        /// </summary>
        bool IPersistent<JuiceBarSaveModel>.Deserialize(JuiceBarSaveModel obj)
        {
            data = obj;
            return data != null;
        }

        JuiceBarSaveModel IPersistent<JuiceBarSaveModel>.Serialize()
        {
            return data;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.InitDefaultData()
        {
            data = new JuiceBarSaveModel();
        }

        /// <summary>
        /// Repairs null parts of the loaded model before use, then wraps each saved order in an
        /// injected JuiceOrderLogic and sorts the queue so index 0 is the order the UI and
        /// ClaimOrder act on first.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (data == null)
            {
                data = new JuiceBarSaveModel();
            }

            if (data.fruitTrees == null)
            {
                data.fruitTrees = new Dictionary<string, FruitTree>(8);
            }

            if (data.orders == null)
            {
                data.orders = new List<JuiceOrder>(16);
            }

            foreach (var jo in data.orders)
            {
                JuiceOrderLogic jol = new JuiceOrderLogic(jo);

                Binder.injector.Inject(jol);

                Orders.Add(jol);
            }

            if (Orders.Count > 0)
            {
                Orders.InsertionSort();
            }

            // we need fruit trees data at anytime, so no skip
            // in case when we skipped load, PrepareTreesData will be called in another place
            if (success)
            {
                PrepareTreesData();
            }
        }

        /// <summary>
        /// Advances every order timer and tree timer by the real time since the save, so orders
        /// that would have finished offline show as ready on load. Orders with no timer are
        /// skipped.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var order in Orders)
            {
                order.Time?.FastForward((float)timePassedSinceSave.TotalSeconds);
            }
            UpdateTreesTimersAfterLoad(timePassedSinceSave);
        }

        /// <summary>
        /// With no save to load, trees are built from the definitions table over a default model,
        /// so FruitTrees is filled on this path too.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            if (data == null)
            {
                data = new JuiceBarSaveModel();
            }

            PrepareTreesData();
        }

        #endregion

        /// <summary>
        /// The enum name is compared as a string with the name from RoomManager, so the handler
        /// reacts only when the unlocked room is this juice bar.
        /// </summary>
        void OnRoomUnlockComplete(RoomType roomName)
        {
            if (roomName.ToString() == this.roomName)
            {
                foreach (var tree in FruitTrees.Values)
                {
                    tree.AutoUnlockOrUpdate();
                }

                Analytics.GameEvent("Unlock " + roomName, new GameEventParam("Level", PlayerProfile.level));
                // Starts the regen loop as soon as the room unlocks; OnGameStarted starts it for a
                // room that was already usable at game start.
                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// Pushes each tree's state to epm. The unlockable flag requires a locked tree, a usable
        /// feature and a player level at or above the tree's unlock level. Then it restarts juice
        /// consumption for juicers already working out on their quest's exercise, since they began
        /// before this ran.
        /// </summary>
        public override void OnGameStarted(GameStartedData startedData)
        {
            bool usable = CanUseMyFeature.CanUse;
            foreach (var tree in FruitTrees.Values)
            {
                FruitTreeDefinition definition = tree.Definition;
                epm.InitTree(
                    definition.name,
                    tree.Unlocked,
                    !tree.Unlocked &&
                    usable &&
                    definition.unlockLevel <= PlayerProfile.level,
                    definition.unlockLevel,
                    definition.Cost,
                    tree.NumFruits,
                    definition.maxFruits,
                    definition.regenTime,
                    TimeSpan.FromSeconds(tree.RegenNextTimeLeft));
            }

            foreach (var person in PersonManager.persons.Values)
            {
                if (person is PersonJuicer && person.state == Data.Person.PersonState.Workout)
                {
                    PersonJuicer juicer = person as PersonJuicer;
                    JuiceQuestLogic jql = juicer.juiceQuest;

                    if (jql != null)
                    {
                        int juicerEquippedExercise = person.workoutExercise.id; // exercise juicer started with;
                        if (jql.ExerciseId == juicerEquippedExercise)
                        {
                            StartJuiceConsume(juicer);
                        }
                    }
                }
            }

            if (usable)
            {
                Coroutiner.StartCoroutine(RegenFruitsJob());
            }
        }

        /// <summary>
        /// On level-up, trees may cross their unlock level, so each one re-evaluates its lock
        /// state, but only while the feature is usable.
        /// </summary>
        void OnLevelUpEvent(int level)
        {
            if (CanUseMyFeature.CanUse)
            {
                foreach (var tree in FruitTrees.Values)
                {
                    tree.AutoUnlockOrUpdate();
                }
            }
        }

        /// <summary>
        /// Only transfers of juicers into this room reach the presentation; other persons and rooms
        /// are ignored.
        /// </summary>
        void OnCharacterTransferEvent(Person person, RoomType roomName)
        {
            if (person is PersonJuicer && roomName.ToString() == this.roomName)
            {
                (epm as PresentationJuiceBarGame)?.OnJuicerTransfer(person.id);
            }
        }

        /// <summary>
        /// A juicer switching to its quest's ExerciseId starts consuming the juice; switching to
        /// ExerciseCompleteId ends it, but only when the person still has equipment, because
        /// EndJuiceConsume reports that equipment's id.
        /// </summary>
        void OnCharacterSwitchExerciseEvent(Person person, Exercise exercise, float speed)
        {
            if (person is PersonJuicer)
            {
                var juicer = person as PersonJuicer;
                var juiceQuest = juicer.juiceQuest;

                if (juiceQuest != null)
                {
                    int equippedExercise = person.workoutExercise.id;

                    if (juiceQuest.ExerciseId == equippedExercise)
                    {
                        StartJuiceConsume(juicer);
                    }
                    else if (juiceQuest.ExerciseCompleteId == equippedExercise)
                    {
                        var equipment = person.workoutEquipment;
                        if (equipment != null)
                        {
                            EndJuiceConsume(juicer, equipment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure every definition has a saved FruitTree, creating an empty one when missing so
        /// new trees from the table appear in old saves. Expects FruitTrees to be empty and
        /// definition names to be unique, because Dictionary.Add throws on a repeated key.
        /// </summary>
        void PrepareTreesData()
        {
            if (data.fruitTrees == null)
            {
                data.fruitTrees = new Dictionary<string, FruitTree>(16);
            }

            foreach (var fruitTreeDefinition in DataTables.instance.fruitTrees)
            {
                if (!data.fruitTrees.TryGetValue(fruitTreeDefinition.name, out FruitTree fruitTree))
                {
                    fruitTree = new FruitTree();
                    data.fruitTrees.Add(fruitTreeDefinition.name, fruitTree);
                }

                FruitTreeLogic fruitTreeLogic = new FruitTreeLogic(fruitTree, fruitTreeDefinition);

                Binder.injector.Inject(fruitTreeLogic);

                // Each tree reports its ticks and unlocks through OnFruitTreeUpdated, which
                // forwards them to epm.
                fruitTreeLogic.OnFruitTreeUpdated += OnFruitTreeUpdated;

                FruitTrees.Add(fruitTreeDefinition.name, fruitTreeLogic);
            }
        }

        void UpdateTreesTimersAfterLoad(TimeSpan timePassedSinceSave)
        {
            foreach (FruitTreeLogic fruitTreeLogic in FruitTrees.Values)
            {
                fruitTreeLogic.UpdateTimerAfterLoad(timePassedSinceSave);
            }
        }

        /// <summary>
        /// Runs until the coroutine is stopped, ticking every tree once per frame and asking for a
        /// save in the same frame whenever a tree reports a change.
        /// </summary>
        IEnumerator RegenFruitsJob()
        {
            yield return null; // strange problem with twice loading of data

            while (true)
            {
                foreach (var fruitTreeLogic in FruitTrees.Values)
                {
                    if (fruitTreeLogic.UpdateTimerAndFruits())
                    {
                        ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// The index follows the order of the definitions table, not of the FruitTrees dictionary;
        /// an index past the end logs an error and returns false, and a known but locked tree also
        /// returns false.
        /// </summary>
        public bool IsTreeAvailable(int idx)
        {
            var fruitTreeDefinitions = DataTables.instance.fruitTrees;
            if (idx < fruitTreeDefinitions.Length)
            {
                FruitTreeDefinition definition = fruitTreeDefinitions[idx];
                return FruitTrees.TryGetValue(definition.name, out FruitTreeLogic fruitTreeLogic) && fruitTreeLogic.Unlocked;
            }

            Debug.LogError("IsTreeAvailable : wrong idx");
            return false;
        }

        /// <summary>
        /// Should be triggered every fruit tree timer tick or when tree unlock happened.
        /// </summary>
        void OnFruitTreeUpdated(FruitTreeLogic fruitTreeLogic)
        {
            FruitTreeDefinition fruitTreeDefinition = fruitTreeLogic.Definition;
            epm.UpdateFruitTree(
                fruitTreeDefinition.name,
                fruitTreeLogic.Unlocked,
                !fruitTreeLogic.Unlocked &&
                CanUseMyFeature.CanUse &&
                fruitTreeDefinition.unlockLevel <= PlayerProfile.level,
                fruitTreeLogic.NumFruits,
                fruitTreeDefinition.regenTime,
                TimeSpan.FromSeconds(fruitTreeLogic.RegenNextTimeLeft));
        }

        /// <summary>
        /// Only the first objective's juice is shown. epm is notified before the public event
        /// subscribers, and nothing happens for a quest without objectives.
        /// </summary>
        void StartJuiceConsume(PersonJuicer juicer)
        {
            var jql = juicer.juiceQuest;
            if (jql != null && jql.Objectives != null && jql.ObjectivesCount > 0)
            {
                epm.OnJuiceConsumeStarted(juicer.id, juicer.workoutEquipmentId, jql.Objectives[0].Juice);
                this.OnJuiceConsumeStarted?.Invoke(juicer.id, juicer.workoutEquipmentId, jql.Objectives[0].Juice);
            }
        }

        void EndJuiceConsume(PersonJuicer juicer, Equipment equipment)
        {
            var jql = juicer.juiceQuest;
            if (jql?.Objectives != null && jql.Objectives.Count > 0)
            {
                epm.OnJuiceConsumeEnded(juicer.id, equipment.id);
                this.OnJuiceConsumeEnded?.Invoke(juicer.id, equipment.id);
            }
        }

        /// <summary>
        /// Each new order lasts its recipe time plus the longest remaining timer in the queue, so
        /// it starts when the last one ends. Example: make_time 60 s and a latest order with 90 s
        /// left give a 150 s timer.
        /// </summary>
        void AddToOrders(JuiceRecipesTableData recipe)
        {
            Analytics.GameEvent("Make Juice", new GameEventParam("Level", this.PlayerProfile.level), new GameEventParam("Juice Name", recipe.loc_id));

            var lastOrderTimerSpan = Orders.Count > 0 ? Orders.Max(s => s.Time).TimeSpan : TimeSpan.Zero;
            var order = new JuiceOrder(recipe.id, recipe.make_time + lastOrderTimerSpan);
            // The save record is added together with its logic wrapper so the saved list and
            // Orders hold the same orders.
            data.orders.Add(order);

            JuiceOrderLogic jol = new JuiceOrderLogic(order);
            Binder.injector.Inject(jol);
            Orders.Add(jol);

            Orders.Sort();
            onJuiceAddInOrder?.Invoke();
        }

        /// <summary>
        /// Gets recipes where player has sufficient level
        /// </summary>
        List<StorableType> GetAvailableJuices()
        {
            // During the juice bar tutorial only apple juice is offered, whatever the player
            // level.
            if (LogicTutorial.IsTutorialRunning<JuiceBarTutorialSequence>())
            {
                return new List<StorableType>() { Storable.OfType<AppleJuice>() };
            }

            return juiceRecipes.Where(item => item.level <= PlayerProfile.level).Select(item => item.id).ToList();
        }

        /// <summary>
        /// Gets fruits used in recipes where player has sufficient level
        /// </summary>
        List<StorableType> GetAvailableFruits()
        {
            // The set removes repeats, so a fruit used by several available recipes is listed
            // once.
            HashSet<StorableType> juicesAvailable = new HashSet<StorableType>();

            // going through avaialbe juices
            var recipesAvailable = juiceRecipes.Where(item => item.level <= PlayerProfile.level);
            foreach (var recipe in recipesAvailable)
            {
                foreach (var ingredient in recipe.ingredients)
                {
                    StorableType juiceName = ingredient.Key;
                    juicesAvailable.Add(juiceName);
                }
            }

            return juicesAvailable.ToList();
        }
    }
}
