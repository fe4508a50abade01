/*
 * Manages trainers. Trainer persons are read from PersonManager and ordered by spawn time. The
 * hire price and unlock levels come from DataTables.instance.trainerUnlocks, indexed by the
 * current trainer count. Hiring turns saving off and spends the price. If coins fall short on a
 * coins-only price, it buys the missing coins with bucks and retries. On success it runs the
 * "NewTrainer" cut scene, and every path turns saving back on. Assigning a visitor takes two
 * calls: RememberSelectedVisitor captures the selected person, and AssignVisitorToTrainer hands it
 * to a trainer by index. Experience events are subscribed from PreStart until CleanUp.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Logic.Trainers.Facade
{
    public class LogicTrainers : LogicComponent<PresentationTrainers, LogicTrainers>
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IWallet Wallet { private get; set; }
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public CutScenesDirector CutScenesDirector { get; set; }

        /// <summary>
        /// Set only by RememberSelectedVisitor. It is cleared after a successful assignment and
        /// kept after a failed one, so the assignment can be retried.
        /// </summary>
        public PersonVisitor VisitorToAssign { get; private set; }
        
        /// <summary>
        /// Recomputed on every enumeration. Ordering by spawnTime gives stable indices, where index
        /// 0 is the earliest trainer, and AssignVisitorToTrainer relies on them.
        /// </summary>
        public IEnumerable<PersonTrainer> Trainers => PersonManager.persons.Values
            .Where(person => person is PersonTrainer)
            .OrderBy(person => person.spawnTime)
            .Select(person => person as PersonTrainer);

        public bool GoingToAssign => VisitorToAssign != null;

        public bool CanAssignSomeone => Trainers.Any(trainer => trainer.hasFreeSlot);
        
        /// <summary>
        /// One unlock row per hireable trainer, so the row count is the cap.
        /// </summary>
        public int MaxTrainersCount => DataTables.instance.trainerUnlocks.Length;

        public int NextLevelHire
        {
            get
            {
                // Returns the first row in table order whose level is above the player's, e.g.
                // levels 3,5,8 with player level 5 give 8; -1 when none is higher.
                foreach (var trainerUnlock in DataTables.instance.trainerUnlocks)
                {
                    if (trainerUnlock.level > PlayerProfile.level)
                    {
                        return trainerUnlock.level;
                    }
                }
                return -1;
            }
        }

        public Cost HireCost
        {
            get
            {
                // The row at the current trainer count prices the next hire, e.g. 2 trainers use
                // trainerUnlocks[2]. Once every row is used, an error is logged and a coins-only
                // price of 100 is returned instead.
                var unlock = CurrentTrainersUnlock();
                if (unlock != null)
                {
                    return new Cost(unlock.price_type, unlock.hirePrice, unlock.level);
                }
                Debug.LogError("LogicTrainers::HirePrice unlock == NULL");
                return new Cost(Cost.CostType.CoinsOnly, 100);
            }
        }

        /// <summary>
        /// The first row gates the whole feature; IsLocked and CanUseMyFeature compare against the
        /// same level.
        /// </summary>
        public int UnlockLevel => DataTables.instance.trainerUnlocks[0].level;
        
        public bool IsLocked => PlayerProfile.level < UnlockLevel;

        public ICollection<Estate.Equipment> Equipments => EquipmentManager.Equipments.Values;

        public CanUseFeatureResult CanUseMyFeature
        {
            get
            {
                // The same test as IsLocked, inverted and wrapped in a result object.
                if (PlayerProfile.level >= DataTables.instance.trainerUnlocks[0].level)
                {
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
                }
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel);
            }
        }
        
        protected override void PreStart()
        {
            // Paired with the unsubscribe in CleanUp so the handler stops firing after cleanup.
            CharacterExperienceUpdatedEvent.Event += OnCharacterExperienceUpdated;
        }

        protected override void CleanUp()
        {
            CharacterExperienceUpdatedEvent.Event -= OnCharacterExperienceUpdated;
        }

        public bool CanBuyEstateType(EstateType estateType)
        {
            return IsEquipmentAvailableToBuy(estateType);
        }

        public EquipShopItem GetEquipShopItem(EstateType estateType)
        {
            return ShoppingProvider.DefaultShop.GetItems<EquipShopItem>().FirstOrDefault(item => item.Estate.id == estateType.id);
        }

        public bool IsEquipmentAvailableToBuy(EstateType equip)
        {
            // True only when the default shop has an item for this estate id and that item's lock
            // is open.
            var equipShopItem = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>().FirstOrDefault(item => item.Estate.id == equip.id);
            return equipShopItem != null && !equipShopItem.GetLock().IsLocked;
        }

        private void ChangeSave(SaveBehaviour state)
        {
            // Every save toggle in the hiring sequence uses the TrainerSequence context, so
            // enables and disables match.
            ChangeSaveBehaviour.Dispatch(state, SaveBlockingContext.TrainerSequence);
        }

        public void HireTrainer(Action success, Action fail)
        {
            // These early exits return before saving is touched and call neither success nor fail.
            if (DebugHacks.disableTrainers)
            {
                return;
            }
            if (LogicTutorial.IsAnyTutorialRunning || LogicTutorial.ForceBlockTutorialsStart)
            {
                return;
            }
            // Saving stays off during the purchase; each later path turns it back on, through
            // BuyTrainer or an explicit ChangeSave.
            ChangeSave(SaveBehaviour.SaveDisabled);
            var trainersCount = Trainers.ToArray().Length;
            // A 1-based id for the new trainer, e.g. 2 existing trainers give 3; it is used only
            // for spending info and analytics.
            var trainerId = trainersCount + 1;
            var info = new SpendingInfo("HireTrainer", $"idx {trainerId}");
            if (PlayerProfile.SpendMoney(HireCost.ToItemPrice(), info))
            {
                BuyTrainer(trainerId);
                success?.Invoke();
            }
            else
            {
                var itemPrice = HireCost.ToItemPrice();
                // Only coins-only prices are topped up; any other shortfall re-enables saving and
                // returns without calling fail.
                if (!itemPrice.IsCoinsOnly())
                {
                    ChangeSave(SaveBehaviour.SaveEnabled);
                    return;
                }
                var price = itemPrice.Currencies.OfType<Coins>().First();
                if (price == null)
                {
                    ChangeSave(SaveBehaviour.SaveEnabled);
                    return;
                }
                // The shortfall is the price minus the coins held, e.g. a 500 price with 320 coins
                // buys 180.
                var amountToBuy = new Coins(price.Amount - Wallet.GetAmountOf(CurrencyType.Coins));
                // The first callback runs after the bucks purchase and retries the spend; the
                // second runs when the purchase does not complete.
                PlayerProfile.BuyCurrenciesForBucks(new List<ICurrency>
                {
                    amountToBuy.Amount.Of<Coins>()
                }, info, () =>
                {
                    // The trainer count has not changed, so HireCost resolves to the same unlock
                    // row as the first attempt.
                    if (PlayerProfile.SpendMoney(HireCost.ToItemPrice(), info)) 
                    {
                        BuyTrainer(trainerId);
                        success?.Invoke();
                    }
                    else
                    {
                        // The second spend failed: saving is turned back on and failure is reported.
                        ChangeSave(SaveBehaviour.SaveEnabled);
                        fail?.Invoke();
                    }
                }, () =>
                {
                    // Purchase abandoned: saving is restored and the caller is told it failed.
                    ChangeSave(SaveBehaviour.SaveEnabled);
                    fail?.Invoke();
                });
            }
        }

        private void BuyTrainer(int trainerId)
        {
            // Ends the hiring sequence: records analytics, starts the "NewTrainer" cut scene, then
            // turns saving back on.
            Analytics.GameEvent("Hire Trainer", new GameEventParam("Player Level", PlayerProfile.level), new GameEventParam("Trainer id", trainerId));
            CutScenesDirector.Run("NewTrainer");
            ChangeSave(SaveBehaviour.SaveEnabled);
        }

        public void RememberSelectedVisitor()
        {
            if (DebugHacks.disableTrainers)
            {
                return;
            }
            // A negative selected id means no selection, which clears any pending visitor.
            if (PersonManager.selectedCharacterId >= 0)
            {
                // The as-cast gives null when the selected person is not a visitor, which leaves
                // GoingToAssign false.
                VisitorToAssign = PersonManager.persons[PersonManager.selectedCharacterId] as PersonVisitor;
            }
            else
            {
                VisitorToAssign = null;
            }
        }

        public PersonTrainerClient AssignVisitorToTrainer(int trainerIdx)
        {
            
            if (DebugHacks.disableTrainers)
            {
                return null;
            }
            if (VisitorToAssign == null)
            {
                Debug.LogError("AssignVisitorToTrainer : visitorToAssign == null");
                return null;
            }
            // trainerIdx indexes the spawn-time order from Trainers. Every failure returns null,
            // and only a non-null AssignClient result clears VisitorToAssign.
            var trainers = Trainers.ToArray();
            if (trainerIdx < trainers.Length)
            {
                var result = trainers[trainerIdx].AssignClient(VisitorToAssign);
                if (result != null)
                {
                    VisitorToAssign = null;
                    return result;
                }
                Debug.LogWarning("AssignVisitorToTrainer : can't assign visitor ");
                return null;
            }
            Debug.LogError("AssignVisitorToTrainer wrong idx " + trainerIdx);
            return null;
        }

        public EstateType GetBestEquipmentForTrainerLevel(int level)
        {
            var availableEquipments = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>();
            
            // Walks the shop list from the end and returns the last entry, in list order, whose
            // TrainerLevel is at most level; e.g. TrainerLevels 1,3,5 with level 4 give the 3
            // entry. If none qualifies, the first item is used.
            for (var i = availableEquipments.Count - 1; i >= 0; i--)
            {
                var equipment = availableEquipments[i];
                if (equipment.TrainerLevel <= level)
                {
                    return equipment.Estate;
                }
            }

            return availableEquipments.First().Estate;
        }
        
        public PersonTrainer SelectedTrainer()
        {
            // Null when nothing valid is selected or the selected person is not a trainer.
            if (PersonManager.persons.ContainsKey(PersonManager.selectedCharacterId))
            {
                var person = PersonManager.persons[PersonManager.selectedCharacterId];
                if (person is PersonTrainer)
                {
                    return person as PersonTrainer;
                }
            }
            return null;
        }

        public bool IsTrainerClient(int id)
        {
            return Trainers.Any(trainer => trainer.IsTrainingClient(id));
        }

        public PersonAppearance GetTrainerAppearance(int trainerIdx)
        {
            return PersonManager.GetTrainerAppearance(trainerIdx);
        }

        public bool IsAvailableWithSkill(int level)
        {
            // A single trainer must meet both conditions: enough level and a free slot.
            return Trainers.Any(trainer => trainer.level >= level && trainer.hasFreeSlot);
        }

        private TrainerUnlock CurrentTrainersUnlock()
        {
            var trainersCount = Trainers.Count();
            var trainerUnlocks = DataTables.instance.trainerUnlocks;

            // Row index equals trainer count, e.g. 3 rows with 3 trainers give null, which means
            // no further hire is priced.
            return trainersCount >= trainerUnlocks.Length ? null : trainerUnlocks[trainersCount];
        }

        private void OnCharacterExperienceUpdated(Person person, int xp)
        {
            // Experience updates for non-trainer persons are ignored; trainer updates are passed
            // on with the new xp value.
            if (person is PersonTrainer trainer)
            {
                epm.OnXpUpdate(trainer, xp);
            }
        }
    }

    public sealed class TrainerChangedNameSignal : Signal<GalraLio.MyGym.Data.Person.Info.IPersonTrainerInfo, string> { }
}
