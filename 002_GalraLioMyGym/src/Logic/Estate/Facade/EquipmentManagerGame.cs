/*
 * Keeps the game's equipment interaction state and routes player requests to the Equipment objects
 * stored in equipmentsAutoKey. There are three states: the selected equipment id, the equipment
 * being edited, and a pending preview for a shop purchase. Entering one of them usually clears the
 * others. Shopping runs in three steps: InitPreview starts a preview through epm, the preview
 * callback stores the chosen placement on the pending equipment, and then ConfirmPurchase spends
 * money and creates or unlocks the item, or CancelPurchase undoes the preview. Static event
 * handlers added in PreStart and removed in CleanUp keep equipment selection in line with person
 * selection, give style rewards and reset all state when a room deactivates.
 */
using System;
using System.Linq;
using BestHTTP;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using UnityEngine;
namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Gameplay manager that implements the base selection, edit, use, sell, repair, upgrade and
    /// shop API, using the injected storage, rewarder and player profile.
    /// </summary>
    public class EquipmentManagerGame : EquipmentManagerBase
    {
        // --- Custom: ---

        #region Dependency Injection
        [Inject] public IRewarder Rewarder { get; set; }
        /// <summary>
        /// Read only to count how many repair resources of the RepairCost type the player holds.
        /// </summary>
        [Inject] public IStorage Storage { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public Game Game { get; set; }
        #endregion

        #region Public Interface

        /// <summary>
        /// The shop item being previewed for purchase; null when no purchase flow is active.
        /// </summary>
        public override EstateShopItem ItemToBuy
        {
            get { return itemToBuy_; }
        }

        public override bool hasSelection
        {
            get { return selectedEquipmentId_ != EquipmentData.InvalidId; }
        }

        public override int selectedEquipmentId
        {
            get { return selectedEquipmentId_; }
        }

        public override bool isInEditMode
        {
            // A pending shop preview also counts as edit mode, so callers treat previewing and
            // editing the same way.
            get { return pendingEquipment != null || editingEquipmentId_ != EquipmentData.InvalidId; }
        }

        public override int editingEquipmentId
        {
            get { return editingEquipmentId_; }
        }

        public override Resource repairCost
        {
            get { return RepairCost; }
        }

        public override int repairResourcesAvailable
        {
            // Counts the player's wrenches, because RepairCost is always a wrench resource.
            get { return Storage.GetResourcesCount(RepairCost.Type); }
        }

        public override int maxSameEquipmentCount
        {
            // Only exposed to callers; this class does not check it when creating equipment.
            get { return maxSameCount; }
        }

        public override EquipmentUseHPCosts[] useHPCosts
        {
            get { return equipmentUseHPCosts; }
        }

        public override int initialHP
        {
            get { return equipmentInitialHP; }
        }

        public override int minHP
        {
            get { return equipmentMinHP; }
        }

        public override int maxHP
        {
            get { return equipmentMaxHP; }
        }

        /// <summary>
        /// Used only by AskForHelpRequest.
        /// </summary>
        [Inject] public IServerApi ServerApi { get; set; }
        /// <summary>
        /// Dispatched with the newly bought equipment at the end of a successful equipment or decor
        /// purchase.
        /// </summary>
        [Inject] public EquipDecorBought EquipDecorBought { get; set; }

        /// <summary>
        /// Caller's preview-finished callback. It is cleared before it is invoked, so it fires at
        /// most once per preview.
        /// </summary>
        protected System.Action<bool> equipmentPreviewCallback;
        protected EstateShopItem itemToBuy_;
        /// <summary>
        /// For a new item this is a shop-mode prototype that is never added to equipmentsAutoKey.
        /// For an unlock preview it is the existing locked equipment.
        /// </summary>
        protected Equipment pendingEquipment;
        /// <summary>
        /// Set while selection events are sent. If a handler calls back into
        /// SelectEquipmentRequest, for example through person selection, the call is refused
        /// instead of recursing.
        /// </summary>
        protected bool selectionLoopGuard;

        protected int
            editingEquipmentId_ = EquipmentData.InvalidId;

        protected Resource RepairCost
        {
            get
            {
                // Builds a new one-wrench Resource on every read, so callers never share an
                // instance.
                return new Resource(Storable.OfType<Wrench>(), 1);
            }
        }

        /// <summary>
        /// Applies a placement change reported for existing equipment. SetPlacement is skipped when
        /// the placement is unchanged, and an unknown id only logs an error.
        /// </summary>
        public void OnEquipmentPlacementUpdated(int id, EquipmentPlacement placement)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(id, out eq))
            {
                if(eq.placement != placement)
                {
                    eq.SetPlacement(placement);
                }
            }
            else
            {
                Debug.LogErrorFormat("Cannot find equipment with id {0} to set placement.", id);
            }
        }
        #endregion

        #region Private/Protected

        [Header("Equipment repair")]
        public int equipmentInitialHP = EquipmentData.equipmentDefaultInitialHP;
        public int equipmentMaxHP = EquipmentData.equipmentDefaultMaxHP;
        public int equipmentMinHP = EquipmentData.equipmentDefaultMinHP;
        [Tooltip("Equipment repair time (in seconds).")]
        public float equipmentRepairTime = 1800f;

        /// <summary>
        /// Toggled by SetEquipmentSelectionMode. While false, every SelectEquipmentRequest call
        /// fails, including deselection.
        /// </summary>
        protected bool equipmentSelectionEnabled = true;

        [ReorderableList]
        public EquipmentUseHPCosts[] equipmentUseHPCosts = new EquipmentUseHPCosts[]
        {
            new EquipmentUseHPCosts(0, 1),
            new EquipmentUseHPCosts(1, 2),
            new EquipmentUseHPCosts(2, 4),
        };

        [Header("Equipment limits")]
        public int maxSameCount = 4;

        /// <summary>
        /// Holds EquipmentData.InvalidId when nothing is selected.
        /// </summary>
        protected int selectedEquipmentId_ = EquipmentData.InvalidId;

        /// <summary>
        /// Adds the static event handlers. CleanUp must remove the same three, or the handlers
        /// outlive this manager.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();
            EventSystem.StaticEvent<SetSelectionEvent.Delegate, Persons.Person, bool, bool>.Event += OnPersonSetSelectionEvent;
            EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyCompleteConfirmedEvent;
            EventSystem.StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>.Event += OnRoomDeactivatedEvent;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            EventSystem.StaticEvent<SetSelectionEvent.Delegate, Persons.Person, bool, bool>.Event -= OnPersonSetSelectionEvent;
            EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyCompleteConfirmedEvent;
            EventSystem.StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>.Event -= OnRoomDeactivatedEvent;
        }

        /// <summary>
        /// Changes the selected equipment and returns whether the request was accepted. Selecting
        /// the id that is already selected succeeds without sending events. Passing InvalidId
        /// deselects. Any other id must exist and be selectable. The previous selection gets a
        /// deselect event before the new one gets a select event.
        /// </summary>
        public override bool SelectEquipmentRequest(int id)
        {
            if(!equipmentSelectionEnabled || selectionLoopGuard)
            {
                return false;
            }

            // Do not allow to select equipment while previewing other equipment
            if(pendingEquipment != null)
            {
                return false;
            }

            // In edit mode, choosing a real id switches the edit target instead of selecting.
            // Passing InvalidId still falls through to a plain deselect.
            if(editingEquipmentId_ != EquipmentData.InvalidId && id != EquipmentData.InvalidId)
            {
                EditEquipmentRequest(id);
                return true;
            }

            // Allow to deselect current selection:
            if(id != selectedEquipmentId_)
            {
                int oldSelectedId = selectedEquipmentId_;
                Equipment old = null, eq = null;
                if(oldSelectedId != EquipmentData.InvalidId)
                {
                    equipmentsAutoKey.TryGetValue(oldSelectedId, out old);
                }
                if(id == EquipmentData.InvalidId)
                {
                    selectedEquipmentId_ = EquipmentData.InvalidId;
                }
                else if(pendingEquipment == null && equipmentsAutoKey.TryGetValue(id, out eq) && eq.isSelectable)
                {
                    selectedEquipmentId_ = id;
                }
                else
                {
                    return false; // Fail
                }
                // The guard covers both event sends, so listeners that react by changing selection
                // cannot re-enter while the change is half-sent.
                selectionLoopGuard = true;
                if(old != null)
                {
                    EventSystem.StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(old, false);
                }
                if(eq != null)
                {
                    EventSystem.StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(eq, true);
                    // The analytics event is sent only when equipment is selected, not when it is
                    // deselected.
                    Analytics.DetailedGameEvent("Equipment Select", "Equipment Name", eq.estateType.locNameId);
                }
                selectionLoopGuard = false;
            }
            return true;
        }

        public override bool IsSelected(int id)
        {
            return selectedEquipmentId_ == id;
        }

        public override bool IsEditableEquipment(int id)
        {
            Equipment eq;
            // True only for a real id that is registered and whose equipment reports isEditable.
            return (id != EquipmentData.InvalidId) && equipmentsAutoKey.TryGetValue(id, out eq) && eq.isEditable;
        }

        /// <summary>
        /// A real id enters edit mode on that equipment. InvalidId leaves edit mode and saves.
        /// Returns false when a preview is pending, editing is not allowed, the id is already being
        /// edited or is not editable, or InvalidId is passed while not editing.
        /// </summary>
        public override bool EditEquipmentRequest(int id)
        {
            // Do not allow equipment preview and edit at the same time
            if(pendingEquipment != null)
            {
                return false;
            }

            //NB: Editing some equipment can be not possible if there is some other equipment which is editable too.
            if(!canEditEquip)
            {
                return false;
            }

            if(id != EquipmentData.InvalidId)
            {
                if(id != editingEquipmentId_)
                {
                    Equipment eq;
                    if(equipmentsAutoKey.TryGetValue(id, out eq) && eq.isEditable)
                    {
                        // Clears any other equipment selection before editingEquipmentId_ is set.
                        // With InvalidId, SelectEquipmentRequest takes its deselect path and not
                        // the edit-switch path.
                        if(selectedEquipmentId_ != EquipmentData.InvalidId && selectedEquipmentId_ != id)
                        {
                            SelectEquipmentRequest(EquipmentData.InvalidId);
                        }

                        PersonManager.SelectCharacterRequest(PersonData.InvalidId);
                        editingEquipmentId_ = id;
                        // The flag sent with the edit-mode event tells listeners whether the
                        // edited equipment can be sold or stored.
                        EventSystem.StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Send(eq,
                            eq.canSellOrStore);
                        return true;
                    }
                }
            }
            else if(editingEquipmentId_ != EquipmentData.InvalidId)
            {
                editingEquipmentId_ = EquipmentData.InvalidId;
                EventSystem.StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Send(null, false);
                // Saves on the same frame as edit mode ends.
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing for the equipment currently being edited. Otherwise it confirms assembly
        /// and gives the style reward directly by id.
        /// </summary>
        public override void ConfirmAssemblyCompleteRequest(int id)
        {
            Equipment eq;
            if(id != editingEquipmentId_ && equipmentsAutoKey.TryGetValue(id, out eq))
            {
                eq.ConfirmAssemblyComplete();
                GiveStyleReward(id);
            }
        }

        /// <summary>
        /// Convenience overload that marks the exercise as started by the player.
        /// </summary>
        public override bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx)
        {
            return UseEquipmentRequest(id, characterId, exerciseTierIdx, ExerciseInitiator.Player);
        }

        public override bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx,
                                                 ExerciseInitiator initiator)
        {
            // No equipment can be used while any equipment is in edit mode.
            if(editingEquipmentId_ != EquipmentData.InvalidId)
                return false;

            Equipment eq;
            Persons.Person person;
            EstateType estateType;
            // All checks must pass: valid ids, a non-negative tier, a known player-controllable
            // and trainable person, operational and unoccupied equipment, and a tier index below
            // the estate type's exercise id count.
            if(id != EquipmentData.InvalidId &&
               characterId != PersonData.InvalidId &&
               exerciseTierIdx >= 0 &&
               equipmentsAutoKey.TryGetValue(id, out eq) &&
               PersonManager.persons.TryGetValue(characterId, out person) &&
               person.isPlayerControllable &&
               person.canBeTrainedByPlayer &&
               eq.state == EquipmentState.Operational &&
               !eq.isOccupied &&
               DataTables.instance.estateTypes.TryGetValue(eq.estateType.id, out estateType) &&
               exerciseTierIdx < estateType.exercisesIds.Length)
            {
                var exercise = estateType.exercises[exerciseTierIdx];
                if(PersonManager.UseEquipmentRequest(person, eq, exercise, initiator))
                {
                    // After a workout starts, the equipment selection is cleared.
                    SelectEquipmentRequest(EquipmentData.InvalidId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sells the equipment in edit mode. A null price aborts with nothing changed. A zero price
        /// removes the item without a reward or analytics event. Any other price pays out the
        /// amount, then destroys the item and saves.
        /// </summary>
        public override void SellEditedEquipment()
        {
            if(editingEquipmentId_ == EquipmentData.InvalidId)
            {
                return;
            }

            Equipment eq;
            if(!equipmentsAutoKey.TryGetValue(editingEquipmentId_, out eq))
            {
                return;
            }

            ICurrency amount = GetSellPrice(editingEquipmentId_);
            if(amount == null)
            {
                return;
            }
            if(amount.Amount == 0)
            {
                DestroyEquipment(editingEquipmentId_);
            }
            else
            {
                SendAnalytic(eq.estateType);
                if(eq.estateType.itemType == EstateType.Subtype.Equipment)
                {
                    Rewarder.GiveReward(new CurrencyReward(amount, new SpendingInfo("Sell Equipment", eq.estateType.locNameId)));
                }
                else
                {
                    // For subtypes other than Equipment, the spending label is built from the
                    // subtype name.
                    Rewarder.GiveReward(new CurrencyReward(amount, new SpendingInfo($"Sell {eq.estateType.itemType}", eq.estateType.locNameId)));
                }
                DestroyEquipment(editingEquipmentId_);
            }
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// Reports the sale using the estate type's list price, preferring Coins and falling back
        /// to FitBucks. It sends nothing when the type has no price.
        /// </summary>
        private void SendAnalytic(EstateType estateType)
        {
            if(estateType.price == null)
            {
                return;
            }

            var price = (ICurrency) estateType.price.Coins() ?? estateType.price.FitBucks();
            Analytics.GameEvent($"Sell {estateType.itemType}",
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam($"{estateType.itemType} Name", estateType.locNameId),
                new GameEventParam($"{estateType.itemType} Price", price.Amount),
                new GameEventParam($"{estateType.itemType} Price Type", price.Type));
        }

        /// <summary>
        /// Saves only when the equipment exists and accepts the unlock.
        /// </summary>
        public override void UnlockEquipmentRequest(int id)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(id, out eq) && eq.UnlockRequest())
            {
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        /// <summary>
        /// Base amount: with no price it is sellPrice in coins; otherwise it is the first Coins or
        /// FitBucks entry times sellMultiplier, truncated. Each upgrade level adds its floored cost
        /// times sellUpgradeMultiplier. Example: 100 coins at 0.5 gives 50, and upgrades costing 40
        /// and 60 at 0.5 add 20 and 30, for 100. Returns null when the equipment is unknown or the
        /// price has neither currency.
        /// </summary>
        public override ICurrency GetSellPrice(int equipmentId)
        {
            var balance = DataTables.instance.balanceData;
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(equipmentId, out eq))
            {
                // How many copies of this type exist besides this one. This picks the multiPrice
                // tier, clamped to the last entry: with 3 owned and 2 tiers, the index is min(2,
                // 1) = 1.
                int multiCount = Math.Max(0, GetEquipmentsCount(eq.estateType.id) - 1);
                int multiPriceCount = eq.estateType.multiPrice?.Count ?? 0;
                ItemPrice price = multiPriceCount > 0
                    ? eq.estateType.multiPrice[Math.Min(multiCount, multiPriceCount - 1)]
                    : eq.estateType.price;
                int amount;
                ICurrency currency;
                if(price == null)
                {
                    currency = Currency<Coins>.Create(amount = eq.estateType.sellPrice);
                }
                else
                {
                    currency = price.Currencies.FirstOrDefault(entry => entry.Type.Equals(CurrencyType.Coins) || entry.Type.Equals(CurrencyType.FitBucks));
                    amount = (int)((currency?.Amount ?? 0) * balance.Equipment.sellMultiplier);
                }
                // Adds a refund for each upgrade level from 1 up to the current one, stopping at
                // the first level missing from the upgrade table.
                for(int upgradeLevel = 1; upgradeLevel <= eq.upgradeLevel; ++upgradeLevel)
                {
                    EquipmentUpgradeInfo upgradeInfo;
                    if(!DataTables.instance.equipmentUpgrades.TryGetValue(new EquipmentUpgradeInfo.Key(eq.estateType.id, upgradeLevel), out upgradeInfo))
                    {
                        break;
                    }
                    amount += Mathf.FloorToInt(upgradeInfo.costAmount * balance.Equipment.sellUpgradeMultiplier);
                }
                // A sale always pays at least 1 unit.
                amount = Mathf.Max(1, amount);
                // The result's currency follows the chosen entry. A null currency falls out of the
                // switch into the error path.
                switch (currency?.Type)
                {
                    case CurrencyType.Coins:
                        return amount.Of<Coins>();
                    case CurrencyType.FitBucks:
                        return amount.Of<FitBucks>();
                }
            }
            Debug.LogError("Can't find price for equipment id " + equipmentId);
            return null;
        }

        /// <summary>
        /// Starts a repair that costs one wrench, passing the current wrench count and the
        /// configured repair time. On success the repaired equipment is selected, but whether that
        /// selection succeeds does not affect the result.
        /// </summary>
        public override bool StartRepairEquipmentRequest(int id)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(id, out eq))
            {
                var rewardRequest = new ItemPrice
                {
                    Resources = new System.Collections.Generic.List<Resource>
                    {
                        RepairCost
                    }
                };
                if(eq.RepairEquipmentRequest(rewardRequest, repairResourcesAvailable, equipmentRepairTime, false))
                {
                    SelectEquipmentRequest(id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deselection has to happen before the flag turns off, because SelectEquipmentRequest
        /// refuses every call while selection is disabled.
        /// </summary>
        public override void SetEquipmentSelectionMode(bool allowSelection)
        {
            // Clear selection when entering no-selection mode
            if(!allowSelection && selectedEquipmentId_ != PersonData.InvalidId)
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);
            }

            equipmentSelectionEnabled = allowSelection;
        }

        /// <summary>
        /// Upgrades to the next level from the upgrade table. It fails at max level, when the
        /// player's level is below the level's unlockLevel, or when the price cannot be paid.
        /// canSpendFitBucks is passed on to SpendMoney. The upgrade is applied only after payment
        /// succeeds.
        /// </summary>
        public override bool UpgradeEquipment(int id, bool canSpendFitBucks)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(id, out eq))
            {
                EquipmentUpgradeInfo info;
                if(!DataTables.instance.equipmentUpgrades.TryGetValue(new EquipmentUpgradeInfo.Key(eq.estateType.id,
                                                                          eq.upgradeLevel + 1), out info))
                {
                    Debug.LogWarningFormat("Equipment {0} (Estate type: {1}) is already at max upgrade level ({2}).",
                        id, eq.estateType.id, eq.upgradeLevel);
                    return false;
                }
                if(PlayerProfile.level < info.unlockLevel)
                {
                    Debug.LogWarningFormat(
                        "Cannot upgrade equipment {0} (Estate type: {1}) to level {2}, your profile level ({3}) is too low.",
                        id, eq.estateType.id, eq.upgradeLevel + 1, PlayerProfile.level);
                    return false;
                }
                int _;
                if(!PlayerProfile.SpendMoney(info.Price, new SpendingInfo("UpgradeEquipment", eq.estateType.locNameId), out _, canSpendFitBucks, false))
                {
                    return false;
                }
                eq.Upgrade();
                return true;
            }
            return false;
        }

        #endregion

#pragma warning disable 1998
        /// <summary>
        /// Sends a help request to the server for known equipment. OnHelpRequested runs after the
        /// reply whatever the server answered, and the result reports whether the response was ok.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> AskForHelpRequest(int equipmentId)
        {
            Equipment eq;
            if (equipmentsAutoKey.TryGetValue(equipmentId, out eq))
            {
                var response = await ServerApi.AskForHelpAsync(equipmentId);
                eq.OnHelpRequested();
                
                return response.IsOk;
            }

            return false;
        }
#pragma warning restore 1998
        /// <summary>
        /// Selecting a person who is working out selects that person's equipment. Deselecting them
        /// clears it only if it is still the selection. Any person not on equipment clears the
        /// equipment selection, selected or not.
        /// </summary>
        private void OnPersonSetSelectionEvent(Persons.Person person, bool selected, bool focus)
        {
            if(person.workoutEquipmentId != EquipmentData.InvalidId)
            {
                if(selected)
                {
                    if(person.workoutEquipmentId != selectedEquipmentId_)
                        SelectEquipmentRequest(person.workoutEquipmentId);
                }
                else
                {
                    if(person.workoutEquipmentId == selectedEquipmentId_)
                        SelectEquipmentRequest(EquipmentData.InvalidId);
                }
            }
            else
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);
            }
        }

        #region Shopping
        /// <summary>
        /// Starts a purchase preview and returns whether it began. An earlier purchase is dropped
        /// first; its callback is cleared before CancelEquipmentPreview so the earlier caller is
        /// not told false. Equipment and Decor items preview a new instance of the estate type
        /// item.Id. Other items preview unlocking a locked static piece in the SportClub room.
        /// itemToBuy_ is set only on success.
        /// </summary>
        public override bool InitPreview(EstateShopItem item, Action<bool> onFinishedPreview)
        {
            if(itemToBuy_ != null)
            {
                if(equipmentPreviewCallback != null)
                {
                    equipmentPreviewCallback = null;
                }
                if(pendingEquipment != null)
                {
                    CancelEquipmentPreview();
                }
                itemToBuy_ = null;
            }
            if(item.Type == ShopItemType.Equipment || item.Type == ShopItemType.Decor)
            {
                if(RequestEquipmentPreview(item.Id, onFinishedPreview))
                {
                    itemToBuy_ = item;
                    return true;
                }
            }
            else
            {
                // For these shop items, item.Id identifies the locked static equipment to find,
                // and its runtime equipment id is looked up next.
                var lockedSequipment = FindAvailableLockedStaticEquipment(RoomType.SportClub, item.Id);
                if(lockedSequipment != null)
                {
                    int eqId = FindStaticEquipmentInRoom(lockedSequipment.Value);
                    if(eqId != EquipmentData.InvalidId)
                    {
                        if(RequestEquipmentUnlockPreview(eqId, onFinishedPreview))
                        {
                            itemToBuy_ = item;
                            return true;
                        }
                    }
                    else
                    {
                        Debug.LogError("Cannot find static equipment.");
                        return false;
                    }
                }
                else
                {
                    Debug.LogError("Cannot find available locked static equipment.");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Completes the previewed purchase. If spending fails, the preview stays active so the
        /// caller can retry or cancel.
        /// </summary>
        public override bool ConfirmPurchase()
        {
            if(itemToBuy_ != null)
            {
                if(itemToBuy_.Type == ShopItemType.Equipment || itemToBuy_.Type == ShopItemType.Decor)
                {
                    var result = PlayerProfile.SpendMoney(itemToBuy_.Price, new SpendingInfo(itemToBuy_.Category, itemToBuy_.Estate.locNameId));
                    if(result)
                    {
                        // The preview is ended and the analytics event sent before CreateEquipment
                        // runs, so the "already bought" count does not include the new item.
                        epm?.EquipmentEndPreviewModeRequest();
                        EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(null);
                        SendAnalytic(itemToBuy_);
                        // The real equipment is created from the prototype's estate type and
                        // confirmed placement; the prototype itself is then discarded.
                        CreateEquipment(pendingEquipment.estateType.id, pendingEquipment.placement);
                        EventSystem.StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Send(pendingEquipment.estateType);
                        EquipDecorBought.Dispatch(pendingEquipment);
                        pendingEquipment = null;
                        itemToBuy_ = null;
                        return true;
                    }
                }
                else
                {
                    if(PlayerProfile.SpendMoney(itemToBuy_.Price, new SpendingInfo(itemToBuy_.Category, itemToBuy_.Estate.locNameId)))
                    {
                        epm?.EquipmentEndPreviewModeRequest();
                        EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(null);
                        SendAnalytic(itemToBuy_);
                        // For unlock purchases the previewed equipment already exists, so it is
                        // unlocked in place by its id.
                        UnlockEquipmentRequest(pendingEquipment.id);
                        pendingEquipment = null;
                        itemToBuy_ = null;
                        return true;
                    }
                }
            }
            return false;
        }

         /// <summary>
         /// Reports a purchase priced in Coins, or in FitBucks when the coin amount is missing or
         /// zero. It sends nothing if neither currency is present. Equipment, buyable decor and
         /// buyable stadium items also report how many of the type the player already owns.
         /// </summary>
         private void SendAnalytic(EstateShopItem item)
        {
            ICurrency amount = (item.Price.Coins()?.Amount ?? 0) == 0
                ? item.Price.FitBucks()
                : item.Price.Coins();
            if(amount == null)
            {
                return;
            }
            var currencies = new System.Collections.Generic.List<GameEventParam>
            {
                new GameEventParam($"{item.Category} Name", item.Estate.locNameId),
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam($"{item.Category} Price", amount.Amount),
                new GameEventParam($"{item.Category} Price Type", amount.Type),
            };
            switch(item.Type)
            {
                case ShopItemType.Equipment:
                case ShopItemType.BuyableDecor:
                case ShopItemType.BuyableStadium:
                {
                    currencies.Add(new GameEventParam("Already bought count",
                        GetEquipmentsCount(item.Estate.id)));
                    break;
                }
            }

            Analytics.GameEvent($"{item.Category} Purchase",
                currencies.ToArray());
        }

        /// <summary>
        /// Abandons the purchase flow. The callback is dropped before the preview is cancelled, so
        /// the caller is not notified with false.
        /// </summary>
        public override void CancelPurchase()
        {
            if(itemToBuy_ != null)
            {
                if(equipmentPreviewCallback != null)
                {
                    equipmentPreviewCallback = null;
                }
                if(pendingEquipment != null)
                {
                    CancelEquipmentPreview();
                }
                itemToBuy_ = null;
            }
        }

        public override void RestoreOwnedItem(EstateShopItem item)
        {
            
        }

        #endregion

        /// <summary>
        /// Clears selection and edit state after the base reinitializes. No selection or edit
        /// events are sent.
        /// </summary>
        protected override void Reinit()
        {
            base.Reinit();
            selectedEquipmentId_ = editingEquipmentId_ = EquipmentData.InvalidId;
        }

        /// <summary>
        /// Teardown order: destroy the Equipment object, leave edit mode, remove the runtime entry
        /// and the persisted record, save, deselect, then send a death event with the id.
        /// </summary>
        private void DestroyEquipment(int id)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(editingEquipmentId, out eq))
            {
                eq.Destroy();
                if(editingEquipmentId != EquipmentData.InvalidId)
                {
                    EditEquipmentRequest(EquipmentData.InvalidId);
                }
                equipmentsAutoKey.Remove(id);
                persistentData.Equipments.RemoveAll(data => data.id == id);
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                SelectEquipmentRequest(EquipmentData.InvalidId);
                EventSystem.StaticEvent<EquipmentDeathEvent.Delegate, int>.Send(id);
            }
        }

        /// <summary>
        /// Builds a shop-mode prototype with InvalidId, the initial HP and an off-grid placement,
        /// then asks epm to start placement preview. pendingEquipment and the callback are stored
        /// only if epm accepts.
        /// </summary>
        private bool RequestEquipmentPreview(int equipmentType, Action<bool> OnFinishedPreview)
        {
            if(pendingEquipment != null)
            {
                Debug.LogError("There's already pending equipment!");
                return false;
            }

            if(editingEquipmentId != EquipmentData.InvalidId)
            {
                Debug.LogError("Cannot preview equipment while editing other equipment!");
                return false;
            }

            EstateType estateType;
            if(!DataTables.instance.estateTypes.TryGetValue(equipmentType, out estateType))
            {
                Debug.LogErrorFormat("Unknown Estate type {0}.", equipmentType);
                return false;
            }

            var eqData = new EquipmentData(EquipmentData.InvalidId, estateType, default(RoomType), equipmentInitialHP);
            eqData.state = EquipmentState.ShopMode;

            var proto = Binder.GetInstance<Equipment>();
            proto.Init(eqData, 0);
            proto.SetPlacement(new EquipmentPlacement(RoomCoordinates.InvalidPosition, 0));

            // These clears must come before pendingEquipment is set, because
            // SelectEquipmentRequest refuses every call while a preview is pending.
            SelectEquipmentRequest(EquipmentData.InvalidId);
            PersonManager.SelectCharacterRequest(PersonData.InvalidId);
            if(epm.EquipmentStartPreviewModeRequest(proto, OnEquipmentPreviewFinished))
            {
                pendingEquipment = proto;
                equipmentPreviewCallback = OnFinishedPreview;
                EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(proto);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow as RequestEquipmentPreview, except that the existing locked equipment is
        /// previewed instead of a new prototype.
        /// </summary>
        private bool RequestEquipmentUnlockPreview(int equipmentId, Action<bool> OnFinishedPreview)
        {
            if(pendingEquipment != null)
            {
                Debug.LogError("There's already pending equipment!");
                return false;
            }

            if(editingEquipmentId != EquipmentData.InvalidId)
            {
                Debug.LogError("Cannot preview equipment while editing other equipment!");
                return false;
            }

            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(equipmentId, out eq))
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);
                PersonManager.SelectCharacterRequest(PersonData.InvalidId);
                if(epm.EquipmentStartPreviewModeRequest(eq, OnEquipmentPreviewFinished))
                {
                    pendingEquipment = eq;
                    equipmentPreviewCallback = OnFinishedPreview;
                    EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(eq);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// pendingEquipment is cleared before the preview ends, so the state is already empty when
        /// listeners hear the null preview event. The callback, if still set, is then told false
        /// exactly once.
        /// </summary>
        private void CancelEquipmentPreview()
        {
            if(pendingEquipment != null)
            {
                pendingEquipment = null;
                epm?.EquipmentEndPreviewModeRequest();
                EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(null);
                if(equipmentPreviewCallback != null)
                {
                    var callback = equipmentPreviewCallback;
                    equipmentPreviewCallback = null;
                    callback(false);
                }
            }
        }

        /// <summary>
        /// Confirms a fix only for equipment whose state is BrokenHelpReceived; other states are
        /// ignored.
        /// </summary>
        public override void ConfirmEquipmentFixing(int actorId)
        {
            Equipment eq;
            if(equipmentsAutoKey.TryGetValue(actorId, out eq) && eq.state == EquipmentState.BrokenHelpReceived)
            {
                eq.ConfirmFixing();
            }
        }

        /// <summary>
        /// Handles the end of a preview from epm. A null placement means the placement was not
        /// confirmed. A confirmed placement is stored on pendingEquipment for ConfirmPurchase. The
        /// pending item stays until the purchase is confirmed or cancelled.
        /// </summary>
        private void OnEquipmentPreviewFinished(EquipmentPlacement? placement)
        {
            if(equipmentPreviewCallback != null)
            {
                var callback = equipmentPreviewCallback;
                equipmentPreviewCallback = null;
                if(placement != null)
                {
                    pendingEquipment.SetPlacement(placement.Value);
                }
                callback(placement != null);
            }
        }

        /// <summary>
        /// Also gives the style reward when assembly confirmation arrives as an event.
        /// </summary>
        private void OnEquipmentAssemblyCompleteConfirmedEvent(Equipment equipment)
        {
            GiveStyleReward(equipment.id);
        }

        private void GiveStyleReward(int id)
        {
            Equipment eq;
            // Only equipment whose estate type has a positive style value gives a reward.
            if(equipmentsAutoKey.TryGetValue(id, out eq) && eq.estateType.style > 0)
            {
                Rewarder.GiveReward(new StyleReward(eq.estateType.style));
            }
        }

        /// <summary>
        /// Any room deactivation, whichever room it is, cancels the preview, leaves edit mode and
        /// clears the equipment selection, in that order.
        /// </summary>
        private void OnRoomDeactivatedEvent(RoomType roomName)
        {
            if(pendingEquipment != null)
            {
                CancelEquipmentPreview();
            }

            EditEquipmentRequest(EquipmentData.InvalidId);
            SelectEquipmentRequest(EquipmentData.InvalidId);
        }
        // --- :Custom ---
    }
}
