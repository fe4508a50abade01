/*
 * Shop catalogue entries for the gym. The abstract ShopItem holds the id, name and price, and
 * subclasses add sport equipment, equipment or decor, and sport resource behaviour. A price is
 * either a single value or a tier list, chosen by how many of that equipment the player already
 * owns. Each item answers GetLock with the first barrier that applies: player level, gym expansion
 * stage or a running timer. Sport resource items can also be skipped; their timer is looked up
 * through ShoppingProvider and skipped through the injected ISkipStrategy.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Timer = GalraLio.MyGym.Core.Timer.TimerFloat;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Data.Estate.Static;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public abstract class ShopItem
    {
        /// <summary>
        /// Price used when the tier list is missing or empty.
        /// </summary>
        private ItemPrice _singlePrice;
        /// <summary>
        /// Optional tiered prices, read only by Price; setting Price writes the single price and
        /// never this list.
        /// </summary>
        protected List<ItemPrice> MultiPrice { private get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }

        public abstract ShopItemType Type { get; }
        public abstract string Category { get; }
        public int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public ItemPrice Price
        {
            // With tiers, the owned equipment count picks the tier, clamped to the last one. With
            // three tiers, owning 0 gives the first, 1 the second and 5 the third. Without tiers
            // the single price is returned.
            get
            {
                var count = MultiPrice?.Count ?? 0;
                if (count <= 0)
                    return _singlePrice;

                var index = Math.Min(count - 1,
                    ShoppingProvider.EquipmentManager.GetEquipmentsCount
                    (Id));
                return MultiPrice[index];
            }
            protected set
            {
                _singlePrice = value;
            }
        }

        public abstract Lock GetLock();

        public virtual bool AvailableToBuy => false;

        public virtual void OnItemBought()
        {
        }

    }

    public abstract class EstateShopItem : ShopItem
    {
        public string MeshPrefab { get; protected set; }
        public EstateType Estate { get; protected set; }

        /// <summary>
        /// Builds an item from its config. The single price and every tier get the level
        /// requirement of the estate type with the same id, so level checks use that requirement.
        /// </summary>
        protected static T PrepareEquipDecor<T>(EquipDecorShopConfig config)
            where T : EstateShopItem, new()
        {
            var levelRequirement = Data.DataTables.instance.estateTypes[config.Id].levelRequirement;

            var multiPrice = new List<ItemPrice>();

            // A missing tier list leaves an empty one, which Price treats as having no tiers.
            if (config.MultiPriceConfigs != null)
            {
                foreach (var priceConfig in config.MultiPriceConfigs)
                {
                    multiPrice.Add(new ItemPrice(priceConfig) { Level = levelRequirement });
                }
            }

            var item = new T
            {
                Id = config.Id,
                Name = Loc.Get(config.Name),
                Price = new ItemPrice(config.PriceConfig) { Level = levelRequirement },
                MultiPrice = multiPrice,
                MeshPrefab = config.Mesh,
                Estate = Data.DataTables.instance.estateTypes[config.Id],
            };

            return item;
        }
    }

    public class SportEquipShopItem : EstateShopItem
    {
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }

        public override ShopItemType Type => ShopItemType.SportEquipment;
        public override string Category => "SportEquipment";

        /// <summary>
        /// Counts only placed equipment that is not locked and whose estate type matches this
        /// item's id.
        /// </summary>
        public int Count => EquipmentManager.Equipments.Count(p => p.Value.estateType.id == Id && !p.Value.isLocked);
        public int RequiredUpgradeLevel { get; protected set; }

        /// <summary>
        /// Checks the player level first, then the gym expansion stage. When the stage is too low,
        /// the lock names the room of the first equipment configured for the required stage. If no
        /// equipment has that stage, the item stays unlocked.
        /// </summary>
        public override Lock GetLock()
        {
            if (Price.Level > PlayerProfile.level)
            {
                return new LevelLock(Price.Level);
            }

            if (RequiredUpgradeLevel > RoomManager.Get<SportClubRoom>().ExpandLevel)
            {
                var requiredExpandLevel = RequiredUpgradeLevel;
                var equipmentsForCurrentStage = DataTables.instance.sportEquipment
                    .Where(e => e.RequiredUpgradeLevel == requiredExpandLevel).ToArray();
                if (equipmentsForCurrentStage.Any())
                    return new GymExpandLock(Loc.Get(equipmentsForCurrentStage.First().RoomLocId));
            }

            return new NoLock();
        }

        /// <summary>
        /// True while a locked static equipment slot for this id exists in the sport room.
        /// </summary>
        public bool CanPlaceMore()
        {
            return EquipmentManager.FindAvailableLockedStaticEquipment(RoomType.Sport, Id) != null;
        }

        /// <summary>
        /// Builds the item from its table row. The price comes from the row's price config alone
        /// and no tiers are set, so Price always returns that single price.
        /// </summary>
        public static SportEquipShopItem Prepare(SportEquipConfig tableItem)
        {
            return new SportEquipShopItem
            {
                Name = Loc.Get(tableItem.Name),
                Id = tableItem.Id,
                RequiredUpgradeLevel = tableItem.RequiredUpgradeLevel,
                Price = new ItemPrice(tableItem.PriceConfig),
                MeshPrefab = tableItem.Mesh,
                Estate = Data.DataTables.instance.estateTypes[tableItem.Id]
            };
        }
    }

    public class SportResourceShopItem : ShopItem, ISkippable, ITimedProcess
    {
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public IStorage Storage { get; set; }

        public override ShopItemType Type => ShopItemType.SportResources;
        public override string Category => "SportResources";

        public StorableType StorableType { get; private set; }
        public Sprite Icon { get; protected set; }
        public int Count => Storage.GetResourcesCount(StorableType);

        public SkipMode SkipMode
        {
            // Disabled while there is no timer; otherwise the strategy decides from the settings
            // and the seconds remaining.
            get
            {
                if (Timer == null)
                    return SkipMode.Disabled;

                return SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
            }
        }

        /// <summary>
        /// Per-item override for skip settings. While it is null, the provider's shared sport
        /// resource settings apply, and assigning null restores that fallback.
        /// </summary>
        private ISkipSettings customSkipSettings = null;

        public ISkipSettings SkipSettings
        {
            get => customSkipSettings ?? ShoppingProvider.SportResourceItemSkipSettings;
            set => customSkipSettings = value;
        }

        /// <summary>
        /// Within this class, the expression DateTime names the injected clock property, so UtcNow
        /// comes from IDateTime; System.DateTime is written out for MinValue, which is returned
        /// when there is no timer. With 90 seconds left, the end time is now plus 90 seconds.
        /// </summary>
        public DateTime EndTime => Timer is null ? System.DateTime.MinValue : DateTime.UtcNow + TimeSpan.FromSeconds(Timer.SecondsToFinish);
        /// <summary>
        /// Both this and TimeLeft are zero when there is no timer.
        /// </summary>
        public float TotalTime => Timer?.SecondsTotal ?? 0;
        public float TimeLeft => Timer?.SecondsToFinish ?? 0;

        public ItemPrice SkipCost
        {
            // Null without a timer; otherwise the strategy's price for skipping the remaining
            // time.
            get
            {
                if (Timer == null)
                    return null;

                return SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);
            }
        }

        /// <summary>
        /// Reads the name from the storable type, so a value assigned through the base Name setter
        /// is not what this returns.
        /// </summary>
        public override string Name => StorableType.Name();

        public static SportResourceShopItem Prepare(SportResourceConfig tableItem)
        {
            return new SportResourceShopItem
            {
                Name = Loc.Get(tableItem.Name),
                StorableType = tableItem.Id,
                Icon = tableItem.Id.GetIcon(),
                Price = new ItemPrice(tableItem.PriceConfig)
            };
        }

        /// <summary>
        /// Looked up on every access, so each member sees the provider's current timer for this
        /// item; null means none is running.
        /// </summary>
        private Timer Timer => ShoppingProvider.GetTimerForItem(this);

        /// <summary>
        /// Checks run in this order: player level, then the expansion stage of equipment used by
        /// any exercise that needs this resource, then a running timer. The first such exercise
        /// whose equipment needs a higher stage decides the lock, which names the room of the first
        /// equipment configured for that stage.
        /// </summary>
        public override Lock GetLock()
        {
            if (Price.Level > PlayerProfile.level)
            {
                return new LevelLock(Price.Level);
            }

            var sportExercises = DataTables.instance.sportExercises;
            var equipments = DataTables.instance.sportEquipment;
            foreach (var exercise in sportExercises)
            {
                if (exercise.needResource == StorableType)
                {
                    // Exercises whose equipment id matches no configured equipment are passed
                    // over.
                    var equipment =
                        equipments.FirstOrDefault(e =>
                            e.Id == exercise.equipmentId);

                    if (equipment != null &&
                        equipment.RequiredUpgradeLevel > RoomManager.Get<SportClubRoom>().ExpandLevel)
                    {
                        var requiredExpandLevel = equipment.RequiredUpgradeLevel;
                        var equipmentsForCurrentStage = DataTables.instance.sportEquipment
                            .Where(e => e.RequiredUpgradeLevel == requiredExpandLevel).ToArray();
                        if (equipmentsForCurrentStage.Any())
                            return new GymExpandLock(Loc.Get(equipmentsForCurrentStage.First().RoomLocId));
                    }
                }
            }

            if (Timer != null)
            {
                return new TimerLock(this);
            }

            return new NoLock();
        }

        /// <summary>
        /// The timer and time left are captured before the await. The fast-forward below therefore
        /// uses the time left when the skip began, even if the timer keeps running during the
        /// await.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            Timer timer = Timer;
            if (timer == null)
                return SkipResult.Failed;

            ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
            var currentSkipTimeLeft = TimeLeft;

            SkipResult result = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);

            // A failed skip only logs a warning. A full skip removes the timer, which ends the
            // TimerLock. A partial skip fast-forwards by SkipRatio times the time left: a ratio of
            // 0.5 with 120 seconds left moves the timer 60 seconds on.
            switch (result)
            {
                case SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    break;
                case SkipResult.Skipped:
                    ShoppingProvider.RemoveTimerForItem(this);
                    break;
                case SkipResult.GenericBooster:
                case SkipResult.TimeReduced:
                    timer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }

            return result;
        }
        /// <summary>
        /// Identifies this skip to the strategy and in the log by the storable type's id.
        /// </summary>
        public string SkipContextTag => StorableType.Id;
    }
}
