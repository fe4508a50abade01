/*
 * Holds the persistent shop state and the registered shops that read it: purchased floors and
 * walls, items flagged as new, and sport-resource unlock timers. The save system sets saveModel
 * through Deserialize, InitDefaultData or OnLoadSkipped. After that, PrepareShops injects each
 * shop and fills it from that model, so it must run once the model exists. A level-up flags items
 * unlocked at the new level as new and dispatches the count. Buying a sport resource starts a
 * timer keyed by its storable type id, and that timer is fast-forwarded by the elapsed time on
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class ShoppingProvider : LogicComponent, IPersistent<ShopSaveModel>
    {
        /// <summary>
        /// This field is null until the save system supplies it; most members dereference it
        /// without checking.
        /// </summary>
        private ShopSaveModel saveModel;

        [Inject] public NewItemsCountUpdated NewItemsCountUpdated { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public InAppPurchasesProcessor PurchasesProcessor { private get; set; }

        public Priority LoadPriority
        {
            get { return Priority.Simple; }
        }

        /// <summary>
        /// Two shops are built in, and RegisterShop appends more. Lookups return the first match,
        /// so an earlier shop wins when two share an Id.
        /// </summary>
        private readonly List<Shop> shops = new List<Shop>()
        {
            new DefaultShop(),
            new OneTimeOfferShop()
        };

        public Shop DefaultShop
        {
            get
            {
                return GetShop(Shop.Default);
            }
        }

        public Shop InAppShop
        {
            get
            {
                // The count falls back to -1 when any link in the chain is null, so a missing
                // processor or history counts as no purchases. Only a non-empty history routes the
                // player to DefaultShop.
                bool userDidInApps = (PurchasesProcessor?.persistentData?.PurchaseHistory?.Count ?? -1) > 0;
                if (!userDidInApps)
                {
                    //lead user to OneTimeOffer shop
                    return GetShop(Shop.OneTimeOffer);
                }
                else
                {
                    // send user to default shop
                    return DefaultShop;
                }
            }
        }

        public void RegisterShop(Shop shop)
        {
            shops.Add(shop);
        }

        public Shop GetShop(string name)
        {
            // First throws InvalidOperationException when no registered shop has this Id.
            return shops.First(shop => shop.Id == name);
        }

        public Shop Get<T>() where T : Shop
        {
            // This returns null when no shop of type T is registered.
            return shops.OfType<T>().FirstOrDefault();
        }

        public Shop GetShopForRoom(RoomType type)
        {
            if (type == RoomType.Default)
            {
                return DefaultShop;
            }

            // Other room types map to the shop whose Id equals the enum name, and this throws if
            // none is registered.
            return this.GetShop(type.ToString());
        }

        public List<Shop> AllShops
        {
            get
            {
                // A copy is returned, so callers cannot add or remove registered shops through it.
                return shops.ToList();
            }
        }

        private ISkipSettings cachedSportResourceItemSkipSettings;

        public ISkipSettings SportResourceItemSkipSettings
        {
            get
            {
                // The settings are created lazily from balance data on first access and reused
                // afterwards.
                return cachedSportResourceItemSkipSettings ??
                       (cachedSportResourceItemSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Shop.sportResourceItemSkipSettings));
            }
        }

        public void AddFloor(FloorShopItem item)
        {
            // Duplicate ids are ignored, and a save is scheduled only when the list actually
            // changes.
            if (!saveModel.PurchasedFloors.Exists(i => i == item.Id))
            {
                saveModel.PurchasedFloors.Add(item.Id);
                this.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        public void AddWall(WallShopItem item)
        {
            if (!saveModel.PurchasedWalls.Exists(i => i == item.Id))
            {
                saveModel.PurchasedWalls.Add(item.Id);
                this.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        public void PrepareShops()
        {
            foreach (var shop in shops)
            {
                // Injection must precede Prepare, because FillItems reads the injected data tables
                // and providers.
                Binder.injector.Inject(shop);
                shop.Prepare(saveModel);
            }
        }

        protected override void Start()
        {
            base.Start();

            LevelUpSignal?.AddListener(OnLevelUp);
            // These subscriptions are paired with the removals in CleanUp; without them the static
            // event would keep calling this instance.
            StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event += OnBuySportResourceEvent;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            LevelUpSignal?.RemoveListener(OnLevelUp);
            StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event -= OnBuySportResourceEvent;
        }

        private void OnLevelUp(int lvl)
        {
            DetectNewItems();
        }

        private void DetectNewItems()
        {
            var level = PlayerProfile.level;

            // Only items whose price unlocks at exactly the new level are selected; items without
            // a Price are skipped.
            var newItemTypes = DefaultShop
                .GetItems<ShopItem>()
                .Where(item => item.Price != null && item.Price.Level == level);

            // This must be a struct, since its fields are assigned without construction. Each Add
            // therefore stores a copy, and reusing the variable across iterations is harmless.
            NewItemType newItemType;
            foreach (var newItem in newItemTypes)
            {
                newItemType.id = newItem.Id;
                newItemType.category = newItem.Type;

                // Bank, sport resource and sport equipment items are never flagged as new.
                if (!(
                    newItemType.category == ShopItemType.Bank ||
                    newItemType.category == ShopItemType.SportResources ||
                    newItemType.category == ShopItemType.SportEquipment
                )) {
                    saveModel.NewItems.Add(newItemType);
                }
            }

            // The count is dispatched even when nothing was added.
            NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
        }

        public System.Collections.Generic.List<NewItemType> GetNew()
        {
            return saveModel.NewItems;
        }

        public void MarkNewItemsAsSeen(ShopItemType category, params int[] ids)
        {
            // With ids, only entries of that category and those ids are removed; with no ids or an
            // empty array, the whole category is cleared. For example, Decor with ids {5} removes
            // only Decor id 5. Saving and dispatching happen only if something was removed.
            if (saveModel.NewItems.RemoveAll(x => ids != null && ids.Length > 0 ? x.category == category && ids.Contains(x.id) : x.category == category) > 0)
            {
                this.ScheduleSave(ScheduledSaveType.SaveSoon);
                NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
            }
        }

        public bool IsOwned(FloorShopItem item)
        {
            return saveModel.PurchasedFloors.Exists(i => i == item.Id);
        }

        public bool IsOwned(WallShopItem item)
        {
            return saveModel.PurchasedWalls.Exists(i => i == item.Id);
        }

        public TimerFloat GetTimerForItem(SportResourceShopItem item)
        {
            TimerFloat timer;
            // Expired timers are dropped lazily here, so null means either no timer or a finished
            // one. The removal does not schedule a save.
            if (saveModel.Timers.TryGetValue(item.StorableType.Id, out timer))
            {
                if (timer.SecondsToFinish > 0)
                {
                    return timer;
                }
                else
                {
                    saveModel.Timers.Remove(item.StorableType.Id);
                }
            }
            return null;
        }

        public void RemoveTimerForItem(SportResourceShopItem item)
        {
            // Removing a missing timer only logs an error.
            if (saveModel.Timers.ContainsKey(item.StorableType.Id))
            {
                saveModel.Timers.Remove(item.StorableType.Id);
            }
            else
            {
                Debug.LogError("Can't remove timer");
            }
        }

        public void OnPreLoad()
        {

        }

        public void OnLoaded(bool success)
        {

        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Timers advance by the seconds elapsed since the save, so unlocks progress while the
            // game is closed.
            if (saveModel.Timers != null)
            {
                foreach (var timerKeyPair in saveModel.Timers)
                {
                    timerKeyPair.Value.FastForward((float)timePassedSinceSave.TotalSeconds);
                }
            }
            // Entries with the Unknown category are discarded before the count is dispatched.
            saveModel.NewItems = saveModel.NewItems.Where(type => type.category != ShopItemType.Unknown).ToList();
            NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
        }

        public void OnLoadSkipped()
        {
            InitDefaultData();
            // A fresh game owns floor 0 and wall 0, which BaseShop then restores as purchased
            // items.
            this.saveModel.PurchasedFloors.Add(0);
            this.saveModel.PurchasedWalls.Add(0);
        }

        public void InitDefaultData()
        {
            this.saveModel = new ShopSaveModel();
        }

        public ShopSaveModel Serialize()
        {
            // The live model is returned, not a copy.
            return saveModel;
        }

        public bool Deserialize(ShopSaveModel obj)
        {
            saveModel = obj;
            return true;
        }

        private void OnBuySportResourceEvent(SportResourceShopItem item)
        {
            AddTimerForItem(item);
        }

        private void AddTimerForItem(SportResourceShopItem item)
        {
            // Only one timer may exist per storable type at a time.
            if (saveModel.Timers.ContainsKey(item.StorableType.Id))
            {
                Debug.LogError("Can't add timer second time");
                return;
            }

            var config = DataTables.instance.sportResources;
            var unlockSeconds = 0f;
            // The last matching config wins; a missing or zero unlock time falls back to 60
            // seconds.
            foreach (var c in config)
            {
                if (c.Id == item.StorableType)
                {
                    unlockSeconds = c.UnlockTimeSeconds;
                }
            }

            if (unlockSeconds == 0)
            {
                unlockSeconds = 60f;
            }

            var timer = new TimerFloat(unlockSeconds);
            // No save is scheduled here, so the timer persists with the next save.
            saveModel.Timers.Add(item.StorableType.Id, timer);
        }

    }

    /// <summary>
    /// Stored under the "Shopping" save key. With Newtonsoft, properties missing from the JSON keep
    /// these empty initial collections.
    /// </summary>
    [SaveComponent("Shopping")]
    public class ShopSaveModel : IComponentSave
    {
        [JsonProperty("purchasedWalls")]
        public List<int> PurchasedWalls { get; set; } = new List<int>();

        [JsonProperty("purchasedFloors")]
        public List<int> PurchasedFloors { get; set; } = new List<int>();

        [JsonProperty("newItems")]
        public List<NewItemType> NewItems { get; set; } = new List<NewItemType>();

        [JsonProperty("sportResTimers")]
        public Dictionary<string, TimerFloat> Timers { get; set; } = new Dictionary<string, TimerFloat>();

    }
}
