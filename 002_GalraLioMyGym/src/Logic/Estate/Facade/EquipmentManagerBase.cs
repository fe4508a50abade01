/*
 * Keeps the live gym equipment objects and the saved list of their data records in step, and
 * forwards equipment events to epm. Equipment enters by three paths: CreateEquipment for new
 * pieces, Deserialize for saved non-static pieces, and InitStaticEquipment for pieces listed by
 * epm.GetStaticEquipmentList(). SpawnEquipment then hands every piece to epm. The load order is
 * OnPreLoad, Deserialize, OnLoaded and then OnPostLoad. OnLoadSkipped runs static setup and
 * spawning without Deserialize. Most request members are virtual stubs that refuse or do nothing,
 * while counting, lookup, purchase-size and upgrade queries are implemented here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Subclasses supply selection, editing, purchase, repair and upgrade behaviour by overriding
    /// the virtual members; here they report nothing selected, nothing edited and every request
    /// refused.
    /// </summary>
    public abstract class EquipmentManagerBase: 
        LogicComponent<IPresentationEquipmentManager, IEquipmentManager>, 
        IEquipmentManager, IPersistent<EquipmentSaveModel>
    {
        /// <summary>
        /// PlayerProfile gates the upgrade query. RoomManager gives the club size for purchase
        /// checks. PersonManager is used to validate occupants after load. EquipmentRegistry
        /// receives the live dictionary in Start, plus exercise and placement notifications.
        /// </summary>
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        
        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public EquipmentRegistry EquipmentRegistry { get; set; }

        /// <summary>
        /// The base never has a selection or an edited piece. editingEquipmentId therefore stays
        /// EquipmentData.InvalidId, and the edit-mode exits in the exercise handlers only take
        /// effect once a subclass overrides it.
        /// </summary>
        public virtual bool hasSelection {
            get => false;
        }
        
        public virtual int selectedEquipmentId {
            get => EquipmentData.InvalidId;
        }
        
        public virtual bool isInEditMode { 
            get => false; 
        }
        
        public virtual int editingEquipmentId {
            get => EquipmentData.InvalidId;
        }

        public virtual EstateShopItem ItemToBuy {
            get { return null; }
        }
        
        /// <summary>
        /// The base has no repair cost (default Resource) and reports zero repair resources.
        /// </summary>
        public virtual Resource repairCost {
            get => default;
        }

        public virtual int repairResourcesAvailable {
            get => 0;
        }

        /// <summary>
        /// int.MaxValue means no per-type cap unless a subclass overrides it. initialHP is what
        /// CreateEquipment gives new equipment, while the HP bounds and useHPCosts are only exposed
        /// here.
        /// </summary>
        public virtual int maxSameEquipmentCount => int.MaxValue;
        public virtual EquipmentUseHPCosts[] useHPCosts => null;
        public virtual int initialHP => EquipmentData.equipmentDefaultInitialHP;
        public virtual int minHP => EquipmentData.equipmentDefaultMinHP;
        public virtual int maxHP => EquipmentData.equipmentDefaultMaxHP;

        /// <summary>
        /// Live equipment by id. It is created once in PreStart and afterwards only cleared, so the
        /// same reference handed to EquipmentRegistry in Start and exposed as Equipments stays
        /// current.
        /// </summary>
        protected AutoKeyIntDictionary<Equipment> equipmentsAutoKey;

        /// <summary>
        /// Lowest positive unlock level in the upgrade table, set in Start. Below it
        /// GetEquipmentUpgradeInfo reports FeatureUnavailable.
        /// </summary>
        protected int minimumUpgradeAvailabilityLevel;

        protected static readonly int equipmentsInitialCapacity = 128;
        
        /// <summary>
        /// Each is built from balance data on the first read of its property and reused afterwards.
        /// </summary>
        protected ISkipSettings cachedAssemblySkipSettings;
        protected ISkipSettings cachedRepairSkipSettings;

        public IDictionary<int, Equipment> Equipments => equipmentsAutoKey;

        public virtual bool canEditEquip { get; set; }

        public ISkipSettings AssemblySkipSettings =>
            cachedAssemblySkipSettings ??
            (cachedAssemblySkipSettings =
                new BalanceDataSkipSettings(DataTables.instance.balanceData.Equipment.assemblySkipSettings));

        public ISkipSettings RepairSkipSettings =>
            cachedRepairSkipSettings ??
            (cachedRepairSkipSettings =
                new BalanceDataSkipSettings(DataTables.instance.balanceData.Equipment.repairSkipSettings));

        /// <summary>
        /// Saved record list, returned as-is by Serialize. Every live equipment is initialised from
        /// one of its entries, so additions and removals must touch both this list and
        /// equipmentsAutoKey.
        /// </summary>
        protected EquipmentSaveModel persistentData;
        
        public Priority LoadPriority => Priority.Simple;
          
        #region Logic Lifecycle and subscription
        /// <summary>
        /// Allocates the dictionary and subscribes each handler to its static event. Each
        /// subscription needs a matching removal in CleanUp, because a static event keeps a
        /// reference to the handler, and so to this instance, after the component is gone.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();
            equipmentsAutoKey = new AutoKeyIntDictionary<Equipment>(equipmentsInitialCapacity);
            canEditEquip = true;

            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirthEvent;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeathEvent;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelectionEvent;
            StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event += OnEquipmentReselectionEvent;
            StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event += OnEquipmentStateChangedEvent;
            StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event += OnEquipmentStartPendingExerciseEvent;
            StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentStartExerciseEvent;
            StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentSwitchExerciseEvent;
            StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event += OnEquipmentEndExerciseEvent;
            StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event += OnEquipmentEditModeEvent;
            StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyStartEvent;
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event += OnEquipmentAssemblyCompleteEvent;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyCompleteConfirmedEvent;
            StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Event += OnEquipmentRepairRequiredEvent;
            StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Event += OnEquipmentStartRepairEvent;
            StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Event += OnEquipmentEndRepairEvent;
            StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Event += OnEquipmentUnlockedEvent;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event += OnEquipmentUpgradedEvent;
        }

        /// <summary>
        /// Removes the same handlers with the same generic arguments as PreStart. Different type
        /// arguments would address a different static event and leave the original subscription in
        /// place.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirthEvent;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeathEvent;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelectionEvent;
            StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event -= OnEquipmentReselectionEvent;
            StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event -= OnEquipmentStateChangedEvent;
            StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentStartPendingExerciseEvent;
            StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentStartExerciseEvent;
            StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentSwitchExerciseEvent;
            StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentEndExerciseEvent;
            StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event -= OnEquipmentEditModeEvent;
            StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyStartEvent;
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event -= OnEquipmentAssemblyCompleteEvent;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyCompleteConfirmedEvent;
            StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Event -= OnEquipmentRepairRequiredEvent;
            StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Event -= OnEquipmentStartRepairEvent;
            StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Event -= OnEquipmentEndRepairEvent;
            StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Event -= OnEquipmentUnlockedEvent;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event -= OnEquipmentUpgradedEvent;
        }
        #endregion
        
        protected override void Start()
        {
            base.Start();
            // Rows with unlockLevel 0 or below count as int.MaxValue, so levels 0, 5 and 3 give 3.
            // If every row is 0 the result is int.MaxValue, and Min throws on an empty table.
            minimumUpgradeAvailabilityLevel = DataTables.instance.equipmentUpgrades
                .Min(x => x.Value.unlockLevel > 0 ? x.Value.unlockLevel : int.MaxValue);

            // Passes the dictionary itself, not a copy, so later additions and removals are
            // visible to the registry.
            EquipmentRegistry.EquipmentList = Equipments;
        }
        #region Equipments Manager Requests
        // Equipments Manager Requests ------------------------------------
        public int CreateEquipment(int equipmentType, EquipmentPlacement placement)
        {
            // Unknown types are logged and rejected before any id is taken or any data is stored.
            if (!DataTables.instance.estateTypes.TryGetValue(equipmentType, out var estateType))
            {
                GalraLio.Debug.LogErrorFormat("Unknown Estate type {0}.", equipmentType);
                return EquipmentData.InvalidId;
            }

            // The id comes from the dictionary and goes into the record before the matching Add
            // below, so the record id and the dictionary key agree.
            int id = equipmentsAutoKey.ProposeKey();

            // New equipment starts with default(RoomType) and initialHP, which subclasses may
            // override.
            var equipmentData = new EquipmentData(id, estateType, default(RoomType), initialHP);

            // The record joins the saved list at once, so the save requested at the end includes
            // it.
            persistentData.Equipments.Add(equipmentData);

            var equipment = Binder.GetInstance<Equipment>();
            // Non-static equipment always passes 0 as the second Init argument; only static
            // entries pass their showAtLevel.
            equipment.Init(equipmentData, 0);
            equipment.SetPlacement(placement);
            
            equipmentsAutoKey.Add(id, equipment);
            // OnPostCreate runs after the Add, so a lookup by this id during it finds the
            // equipment.
            equipment.OnPostCreate();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            
            return id;
        }

        /// <summary>
        /// Virtual request stubs. The base refuses every selection, edit, use, repair, sale and
        /// unlock, so callers must check the returned bool rather than assume success.
        /// </summary>
        public virtual bool SelectEquipmentRequest(int id)
        {
            return false;
        }

        public virtual bool IsEditableEquipment(int id)
        {
            return false;
        }
        
        public virtual bool EditEquipmentRequest(int id)
        {
            return false;
        }

        public virtual void ConfirmAssemblyCompleteRequest(int id)
        {
        }

        public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx)
        {
            return false;
        }

        public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx, ExerciseInitiator initiator)
        {
            return false;
        }

        public virtual void SellEditedEquipment()
        {
        }
        
        public virtual void UnlockEquipmentRequest(int id)
        {
        }

        /// <summary>
        /// Null means the base gives no sell price.
        /// </summary>
        public virtual ICurrency GetSellPrice(int equipmentId)
        {
            return null;
        }
        
        public virtual bool StartRepairEquipmentRequest(int id)
        {
            return false;
        }

        public virtual void SetEquipmentSelectionMode(bool allowSelection)
        {
        }

        /// <summary>
        /// Searches all live equipment rather than one room. It returns the first id whose
        /// staticEquipmentId matches, or EquipmentData.InvalidId when none does.
        /// </summary>
        public int FindStaticEquipmentInRoom(StaticEquipmentID staticEquipmentID)
        {
            return equipmentsAutoKey.Values.FirstOrDefault(eq => eq.staticEquipmentId == staticEquipmentID)?.id
                ?? EquipmentData.InvalidId;
        }

        /// <summary>
        /// Returns the static id of the first static, locked piece with this room and estate type,
        /// or null. When several match, dictionary enumeration order decides which one is returned.
        /// </summary>
        public StaticEquipmentID? FindAvailableLockedStaticEquipment(RoomType roomName, int estateTypeID)
        {
            var equipment = equipmentsAutoKey.Values.FirstOrDefault(eq =>
                eq.isStatic && eq.isLocked && eq.roomName == roomName && eq.estateType.id == estateTypeID);

            if (equipment == null)
                return null;

            return equipment.staticEquipmentId;
        }
        
        public virtual bool UpgradeEquipment(int id, bool canSpendFitBucks)
        {
            return false;
        }
        
        /// <summary>
        /// Both outputs start null. Example: player level 4, minimum 3, and a piece of type 7 at
        /// upgradeLevel 0. Rows (7,0) and (7,1) are looked up; if (7,1) has unlockLevel 6 the
        /// result is FeatureAvailable. At upgradeLevel 1 the same gap gives EquipmentLocked, and at
        /// player level 6 it gives EquipmentAvailable.
        /// </summary>
        public UpgradeAvailabilityState GetEquipmentUpgradeInfo(int id, out EquipmentUpgradeInfo currentUpgradeInfo, out EquipmentUpgradeInfo nextUpgradeInfo)
        {
            currentUpgradeInfo = nextUpgradeInfo = null;
            
            if (PlayerProfile.level >= minimumUpgradeAvailabilityLevel)
            {
                if (equipmentsAutoKey.TryGetValue(id, out var equipment))
                {
                    var estateType = equipment.estateType;

                    // A missing row leaves its output null. The returned state depends only on
                    // nextUpgradeInfo: a missing next row gives EquipmentFull, and an unknown id
                    // gives EquipmentLocked.
                    DataTables.instance.equipmentUpgrades.TryGetValue(
                        new EquipmentUpgradeInfo.Key(estateType.id, equipment.upgradeLevel), out currentUpgradeInfo);
                    DataTables.instance.equipmentUpgrades.TryGetValue(
                        new EquipmentUpgradeInfo.Key(estateType.id, equipment.upgradeLevel + 1), out nextUpgradeInfo);
                
                    if (nextUpgradeInfo != null)
                    {
                        if (PlayerProfile.level >= nextUpgradeInfo.unlockLevel)
                            return UpgradeAvailabilityState.EquipmentAvailable;

                        if (equipment.upgradeLevel == 0)
                            return UpgradeAvailabilityState.FeatureAvailable;
                        
                        return UpgradeAvailabilityState.EquipmentLocked;
                    }
                    else
                        return UpgradeAvailabilityState.EquipmentFull;
                }
                else
                    return UpgradeAvailabilityState.EquipmentLocked;
            }

            return UpgradeAvailabilityState.FeatureUnavailable;
        }
        
        /// <summary>
        /// In the base, help requests fail both ways and complete at once with false.
        /// </summary>
        public virtual Task<bool> AskForHelpRequest(int equipmentId)
        {
            return Task.FromResult(false);
        }
        
        public virtual Task<bool> ProvideHelp(string friendId, int equipmentId)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Ids not in the dictionary are ignored without error.
        /// </summary>
        public virtual void OnEquipmentFixedByFriend(EquipmentFixedMessage fixedMessage)
        {
            if (equipmentsAutoKey.TryGetValue(fixedMessage.EquipmentId, out var equipment))
                equipment.OnFixedByFriend(fixedMessage);
        }

        public virtual void ConfirmEquipmentFixing(int actorId)
        {
        }
        
        public virtual bool IsSelected(int equipmentActorId)
        {
            return false;
        }

        #endregion
        
        #region Serialization

        /// <summary>
        /// Creates an empty model only when none exists, so a model already set by Deserialize is
        /// kept.
        /// </summary>
        void IPersistent.InitDefaultData()
        {
            if (persistentData == null)
            {
                persistentData = new EquipmentSaveModel();
                persistentData.Equipments = new List<EquipmentData>();
            }
        }

        /// <summary>
        /// Adopts the loaded model as the saved list and builds live equipment for non-static
        /// records only. Static records stay in the list for InitStaticEquipment to check against
        /// the static list during OnLoaded.
        /// </summary>
        bool IPersistent<EquipmentSaveModel>.Deserialize(EquipmentSaveModel obj)
        {
            persistentData = obj;

            foreach (var data in persistentData.Equipments)
            {
                if (!data.isStatic)
                {
                    var equipment = Binder.GetInstance<Equipment>();
                    equipment.Init(data, 0);
                    equipmentsAutoKey.Add(data.id, equipment);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the same object that is edited in place, so the save sees every change made
        /// since load.
        /// </summary>
        EquipmentSaveModel IPersistent<EquipmentSaveModel>.Serialize()
        {
            return persistentData;
        }

        /// <summary>
        /// Clears state left from earlier data before Deserialize fills it again.
        /// </summary>
        void IPersistent.OnPreLoad()
        {
            Reinit();
        }

        /// <summary>
        /// On failure the dictionary is cleared before Reinit, so Reinit sends no death events and
        /// only empties the saved list. PostLoadCleanup then runs over an empty list. Static
        /// equipment is rebuilt and everything is spawned whether or not loading succeeded.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
            {
                equipmentsAutoKey.Clear();
                Reinit();
                PostLoadCleanup();
            }

            InitStaticEquipment();

            SpawnEquipment();
        }

        /// <summary>
        /// Occupant and state corrections run first, so each equipment's OnPostLoad sees the
        /// cleaned records along with the elapsed time.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            PostLoadCleanup();

            var equipments = equipmentsAutoKey.Values;

            foreach (var equipment in equipments)
            {
                equipment.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }
        }
        
        /// <summary>
        /// Builds static equipment against whatever saved list InitDefaultData left and then
        /// spawns; no occupant cleanup runs on this path.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            InitStaticEquipment();

            SpawnEquipment();
        }

        #endregion
        
        /// <summary>
        /// Counts live equipment passing every filter, where each default means any: estateTypeID
        /// below 0, a null subtype, RoomType.Unknown, a null static id and no states. The static id
        /// filter only tests static pieces, so non-static ones pass it. Example: (5, null,
        /// RoomType.Unknown, null, Idle, Working) counts type 5 pieces that are Idle or Working in
        /// any room.
        /// </summary>
        public int GetEquipmentsCount(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, RoomType roomName = RoomType.Unknown,
            StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states)
        {
            int count = 0;

            foreach (var equipment in equipmentsAutoKey.Values )
            {
                if (estateTypeID >= 0 && estateTypeID != equipment.estateType.id)
                    continue;

                if (equipmentType != null && equipmentType != equipment.estateType.itemType)
                    continue;

                if (equipment.isStatic && staticEquipmentID != null && equipment.staticEquipmentId != staticEquipmentID)
                    continue;

                if (roomName != RoomType.Unknown && roomName != equipment.roomName)
                    continue;

                if (states == null || states.Length == 0 || states.Contains(equipment.state))
                    count++;
            }

            return count;
        }

        public virtual Equipment FindEquipmentById(int id)
        {
            return equipmentsAutoKey.TryGetValue(id, out var equipment) ? equipment : null;
        }

        /// <summary>
        /// Uses the same filters as GetEquipmentsCount but returns the first match in dictionary
        /// order, or null.
        /// </summary>
        public Equipment FindEquipment(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, RoomType roomName = RoomType.Unknown,
            StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states)
        {
            foreach (var equipment in equipmentsAutoKey.Values )
            {
                if (estateTypeID >= 0 && estateTypeID != equipment.estateType.id)
                    continue;

                if (equipmentType != null && equipmentType != equipment.estateType.itemType)
                    continue;

                if (equipment.isStatic && staticEquipmentID != null && equipment.staticEquipmentId != staticEquipmentID)
                    continue;

                if (roomName != RoomType.Unknown && roomName != equipment.roomName)
                    continue;

                if (states == null || states.Length == 0 || states.Contains(equipment.state))
                    return equipment;
            }

            return null;
        }

        /// <summary>
        /// Counts saved records rather than live objects, so static records of this estate type are
        /// counted too.
        /// </summary>
        public int GetEquipmentsCount(int equipmentType)
        {
            int size = 0;
            foreach (var data in persistentData.Equipments)
            {
                if (data.estateType.id == equipmentType)
                    size++;
            }

            return size;
        }

        /// <summary>
        /// Allowed when SquareNeedForThis is not -1 and the club's size in cells is at least that
        /// value. An estate type not yet owned needs 0, so it always passes the size check.
        /// </summary>
        public bool IsCanBuyThis(int equipmentType)
        {
            if (DataTables.instance.estateTypes[equipmentType] == null)
            {
                return false;
            }

            var club = RoomManager.Get<ClubRoom>();
            int clubSize = club.SizeInCells;

            int sizeNeed = SquareNeedForThis(equipmentType);

            if (sizeNeed > -1 && clubSize >= sizeNeed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The size needed grows with how many of this type are already saved. With count 0 it is
        /// 0; otherwise it is countForGymSize[count - 1] while that index exists, else -1. Example
        /// with countForGymSize {20, 40}: owning 1 gives 20, owning 2 gives 40 and owning 3 gives
        /// -1.
        /// </summary>
        public int SquareNeedForThis(int equipmentType)
        {
            var estateType = DataTables.instance.estateTypes[equipmentType];

            if (estateType != null)
            {  
                int currentCount = GetEquipmentsCount(equipmentType);
                return currentCount <= 0 ? 0 : currentCount - 1 < estateType.countForGymSize.Length ? estateType.countForGymSize[currentCount - 1] : -1;
            }

            return -1;
        }
        
        #region IShopPurchaseProtocol Implementation

        /// <summary>
        /// Shop stubs. In the base no preview starts and no purchase is confirmed, so
        /// onFinishedPreview is never invoked here.
        /// </summary>
        public virtual bool InitPreview(EstateShopItem item, Action<bool> onFinishedPreview)
        {
            return false;
        }

        public virtual bool ConfirmPurchase()
        {
            return false;
        }

        public virtual void CancelPurchase()
        {

        }
        
        public virtual void RestoreOwnedItem(EstateShopItem item)
        {
        }
        
        #endregion
        
        #region Support functions
        // Support functions ------------------------------------
        protected virtual void Reinit()
        {
            // Death events go out only for non-static pieces, so epm destroys their objects.
            // Static pieces are only dropped from the dictionary, and their saved records are
            // cleared with the rest.
            foreach (var equipment in equipmentsAutoKey)
            {
                if (!equipment.Value.isStatic)
                    StaticEvent<EquipmentDeathEvent.Delegate, int>.Send(equipment.Key);
            }

            // The null checks let this run before any model has been set.
            persistentData?.Equipments?.Clear();
            
            equipmentsAutoKey.Clear();
        }

        #endregion
        
        #region MemberFunc
        // Member functions ------------------------------------
        private void Reset()
        {
            // Passes an invalid id as the selection; in the base this has no effect.
            SelectEquipmentRequest(EquipmentData.InvalidId);
        }
        
        /// <summary>
        /// Check data for correct states of all equipments
        /// </summary>
        private void PostLoadCleanup()
        {
            // A record keeps its occupant only if that person exists, is in Workout and points
            // back at this record's id. Otherwise the occupant is cleared and a Working record
            // drops to Idle. Example: equipment 12 with occupant 3, where person 3 is now Idle,
            // ends with no occupant and state Idle.
            foreach (var equipmentData in persistentData.Equipments)
            {
                if (equipmentData.occupantCharacterId != PersonData.InvalidId)
                {
                    if (!PersonManager.persons.TryGetValue(equipmentData.occupantCharacterId, out var person)
                        || person.state != PersonState.Workout || person.workoutEquipmentId != equipmentData.id)
                    {
                        GalraLio.Debug.LogWarning("Cleaning up wrong (not found) occupant character id on equipment.");
                        equipmentData.occupantCharacterId = PersonData.InvalidId;
                        if (equipmentData.state == EquipmentState.Working)
                            equipmentData.state = EquipmentState.Idle;
                    }
                }

                // A WorkPending record needs at least one person in WorkoutPending whose
                // workoutEquipmentId is this record's id. With none, it returns to Idle with no
                // occupant.
                if (equipmentData.state == EquipmentState.WorkPending)
                {
                    if (PersonManager.persons.Values.Count(person =>
                        person.workoutEquipmentId == equipmentData.id && person.state == PersonState.WorkoutPending) == 0)
                    {
                        GalraLio.Debug.LogWarning("Cleaning up wrong equipment state (WorkPending) on equipment because corresponding character not found.");
                        equipmentData.state = EquipmentState.Idle;
                        equipmentData.occupantCharacterId = PersonData.InvalidId;
                    }
                }
            }
            
        }

        /// <summary>
        /// Reconciles saved static records with epm's static list, builds live equipment for those
        /// kept, then adds records for static entries that have none. It must run after Deserialize
        /// and before SpawnEquipment, which walks the finished dictionary.
        /// </summary>
        private void InitStaticEquipment()
        {
            var staticEquipmentList = epm.GetStaticEquipmentList();

            // If current equipment is static then must be exists it in current persistentData 
            // and must boby equipment with its id
            foreach (var equipmentData in persistentData.Equipments.ToList())
            {
                // The loop runs over a ToList copy, so RemoveAll can change the saved list during
                // it. Non-static records are skipped here because Deserialize already built them.
                if (equipmentData.isStatic)
                {
                    if (staticEquipmentList.Any(eq => eq.Key == equipmentData.staticEquipmentId))
                    {
                        // The entry must also have the same estate type. A record whose type
                        // changed is removed, and the second loop recreates it as a fresh record
                        // with a new id.
                        var staticEquipment = staticEquipmentList.First(eq => eq.Key == equipmentData.staticEquipmentId);
                        
                        if (staticEquipment.Value.estateType == equipmentData.estateType.id)
                        {
                            // Non-editable entries always take their placement from the static
                            // list; editable ones keep the saved placement.
                            if (!staticEquipment.Value.isEditable)
                            {
                                equipmentData.placement = staticEquipment.Value.placement;
                            }
                            var equipment = Binder.GetInstance<Equipment>();
                            equipment.Init(equipmentData, staticEquipment.Value.showAtLevel);
                            equipmentsAutoKey.Add(equipmentData.id, equipment);
                        }
                        else
                        {
                            persistentData.Equipments.RemoveAll(eq => eq.id == equipmentData.id);
                        }
                    }
                    else if (equipmentData.estateType.keepIfWasStatic)
                    {
                        // Nullify name, so it won't be tried to be implanted as static.
                        equipmentData.staticEquipmentName = null;
                        
                        var equipment = Binder.GetInstance<Equipment>();
                        equipment.Init(equipmentData, 0);
                        equipmentsAutoKey.Add(equipmentData.id, equipment);
                    }
                    else
                    {
                        // Records that match no static entry and lack keepIfWasStatic are deleted
                        // from the saved list.
                        persistentData.Equipments.RemoveAll(eq => eq.id == equipmentData.id);
                    }
                }
            }  

            // Than we check if some new static equipment was added since last time 
            foreach (var se in staticEquipmentList)
            {
                // Static entries with no saved record get a new id and a record built from the
                // entry. Entries whose estate type is unknown are skipped without a log.
                if (!persistentData.Equipments.Any(eq => eq.isStatic && eq.staticEquipmentId == se.Key))
                {
                    if (DataTables.instance.estateTypes.TryGetValue(se.Value.estateType, out var estateType))
                    {
                        int id = equipmentsAutoKey.ProposeKey();
                        var equipmentData = new EquipmentData(id, estateType, se.Key, se.Value); 
                        persistentData.Equipments.Add(equipmentData);

                        var equipment = Binder.GetInstance<Equipment>();
                        equipment.Init(equipmentData, se.Value.showAtLevel);
                        equipmentsAutoKey.Add(id, equipment);
                    }
                }
            }
        }
        
        /// <summary>
        /// Here when load succeed we dispatch init sequence for equipment
        /// </summary>
        private void SpawnEquipment()
        {
            // Static pieces are bound to epm directly. Non-static pieces go through
            // EquipmentBirthEvent with restored set to true, which OnEquipmentBirthEvent here
            // turns into epm.CreateEquipmentRequest.
            foreach (var equipment in equipmentsAutoKey.Values)
            {
                if (equipment.isStatic)
                    epm?.BindStaticEquipmentRequest(equipment.id, equipment.staticEquipmentId, equipment);
                else
                    StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(equipment,true);
            }
        }

        #endregion
        
        #region Logic Events ------------------------------------

        /// <summary>
        /// Birth and death events from any sender, not only SpawnEquipment and Reinit, create and
        /// destroy epm's objects.
        /// </summary>
        private void OnEquipmentBirthEvent(Equipment equipment, bool restored)
        {
            epm.CreateEquipmentRequest(equipment.id, equipment);
        }

        private void OnEquipmentDeathEvent(int id)
        {
            epm.DestroyEquipmentRequest(id);
        }

        /// <summary>
        /// Each as-cast with ?. drops the notification when epm is not of that type. Some handlers
        /// need PresentationEquipmentManagerGame; others accept PresentationEquipmentManagerBase.
        /// </summary>
        private void OnEquipmentSelectionEvent(Equipment equipment, bool selected)
        {
            (epm as PresentationEquipmentManagerBase)?.OnSetSelectionEvent(equipment.id,  selected);
        }

        private void OnEquipmentReselectionEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerBase)?.OnReselectEvent(equipment.id);
        }

        private void OnEquipmentStateChangedEvent(Equipment equipment, EquipmentState oldState, EquipmentState newState)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentStateChangedEvent(equipment.id, oldState, newState);
        }

        /// <summary>
        /// A piece about to be used leaves edit mode if it is the one being edited; an edit request
        /// for InvalidId ends it.
        /// </summary>
        private void OnEquipmentStartPendingExerciseEvent(Equipment equipment)
        {
            if (equipment.id == editingEquipmentId)
            {
                EditEquipmentRequest(EquipmentData.InvalidId);
            }
        }

        /// <summary>
        /// Edit mode is closed first, then epm receives the animation index and speed.
        /// </summary>
        private void OnEquipmentStartExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
        {
            if (equipment.id == editingEquipmentId)
            {
                EditEquipmentRequest(EquipmentData.InvalidId);
            }
            
            epm.EquipmentStartExerciseRequest(equipment.id, exerciseAnimation, speed);
        }

        private void OnEquipmentSwitchExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
        {
            epm.EquipmentSwitchExerciseRequest(equipment.id, exerciseAnimation, speed);
        }
        
        /// <summary>
        /// The registry is told after epm, once for each completed exercise.
        /// </summary>
        private void OnEquipmentEndExerciseEvent(Equipment equipment)
        {
            epm.EquipmentEndExerciseRequest(equipment.id);
            EquipmentRegistry.ExerciseCompleted(equipment);
        }

        /// <summary>
        /// A null equipment is passed on as id -1 instead of throwing.
        /// </summary>
        private void OnEquipmentEditModeEvent(Equipment equipment, bool canSellOrStore)
        {
            (epm as PresentationEquipmentManagerGame)?.OnSetEditModeEvent(equipment?.id ?? -1, canSellOrStore);
        }

        private void OnEquipmentAssemblyStartEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentAssemblyStartEvent(equipment.id);
        }
        
        private void OnEquipmentAssemblyCompleteEvent(Equipment equipment, bool skipped)
        {
            (epm as PresentationEquipmentManagerGame)?.OnEquipmentAssemblyCompleteEvent(equipment.id, skipped);
        }
        
        /// <summary>
        /// Placement is reported to the registry only on confirmation, not when assembly completes.
        /// </summary>
        private void OnEquipmentAssemblyCompleteConfirmedEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerGame)?.OnEquipmentAssemblyCompleteConfirmedEvent(equipment.id);
            EquipmentRegistry.EquipmentPlaced(equipment);
        }

        private void OnEquipmentRepairRequiredEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentRepairRequiredEvent(equipment.id);
        }

        private void OnEquipmentStartRepairEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerGame)?.OnEquipmentStartRepairEvent(equipment.id);
        }

        private void OnEquipmentEndRepairEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentEndRepairEvent(equipment.id);
        }

        private void OnEquipmentUnlockedEvent(Equipment equipment)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentStartUnlockingEvent(equipment.id);
        }

        private void OnEquipmentUpgradedEvent(Equipment equipment, int upgradeLevel)
        {
            (epm as PresentationEquipmentManagerBase)?.OnEquipmentUpgradedEvent(equipment.id, upgradeLevel);
        }
        #endregion
    }
}
