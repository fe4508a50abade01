/*
 * Runs the sport agency feature, which has sell slots where the player's gym sportsmen are listed
 * and buy slots offering random sportsmen that a timer refreshes. All slot state lives in one
 * SportAgencySaveModel that stays null until a save is deserialized or defaults are created,
 * either when the feature unlocks on level up or during load. Click handlers change slots, spend
 * or grant currency through PlayerProfile and Rewarder, and then refresh the view through epm. A
 * coroutine waits for the buy timer and restarts itself after each refresh. On load, Deserialize
 * comes first, then OnLoaded, then OnPostLoad fast-forwards timers by the offline time.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using strange.extensions.context.api;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using UnityEngine;
using GalraLio.MyGym.Logic.Achievements;

namespace GalraLio.MyGym.Logic.SportAgency.Facade
{
    public class LogicSportAgency : LogicComponent<PresentationSportAgency, LogicSportAgency>, IPersistent<SportAgencySaveModel>
    {    
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IWallet Wallet { get; set; }
		[Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }

        /// <summary>
        /// Raised only for GYM rooms; see OnRoomSizeUpdated.
        /// </summary>
        public event Action<Room> onRoomSizeUpdated;

        /// <summary>
        /// Null until Deserialize or InitDefaultData; most members dereference it without checking.
        /// </summary>
        private SportAgencySaveModel data;
        /// <summary>
        /// Kept so the running TimerJob can be stopped before a new one starts.
        /// </summary>
        private IEnumerator timerCoroutine;
        
        #region Properties
        public int slotsSellAvailable
        {
            get { return GetSlotsSellAvailable(); }
        }

        public Cost unlockSlotCost { get; private set; }

        public TimerFloat timerBuySlots
        {
            get { return data.timerBuySlots; }
        }

        public List<SportAgencySellSlot> slotsSell
        {
            get { return data.slotsSell; }
        }

        public List<SportAgencyBuySlot> slotsBuy
        {
            get { return data.slotsBuy; }
        }
        #endregion

        #region protected
        protected override void Subscribe(PresentationSportAgency presentationAgency)
        {
            base.Subscribe(presentationAgency);
            // Unlocking a sell slot costs 20 bucks.
            unlockSlotCost = new Cost(Cost.CostType.BucksOnly, 20);
        }
        protected override void Start()
        {
            base.Start();
            // These handlers are removed again in CleanUp.
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
        }
        #endregion

        //NOTE: после каждого level up перепроверяем фичу и при необходимости инициализируем дефолтные данные
        private void OnLevelUp(int level)
        {
            // Defaults are created only when no data exists, so loaded save data is never replaced
            // here.
            if (data == null)
            {
                if (CanUseMyFeature.Level <= level)
                    InitDefaultData();
            }
        }
        
		private int GetSlotsSellAvailable()
		{
			// Counts slots up to and including the first locked one. Example: [Empty, Sell,
			// Locked, Locked] stops at i = 2 and returns 3; with no locked slot the result is the
			// full count.
			for (int i = 0; i < data.slotsSell.Count; i++)
			{
				if (data.slotsSell[i].state == SportAgencySellSlot.State.Locked)
					return Mathf.Min(i + 1, data.slotsSell.Count);
			}
			return data.slotsSell.Count;
		}

        public void CleanUpSellSlots()
        {
            foreach (var slot in data.slotsSell)
            {
                // Only free slots are reset; slots holding a sportsman keep their state.
                if (slot.isFree)
                    slot.state = SportAgencySellSlot.State.Empty;
            }
        }
        
		public bool SendSportsmanToSlot(SportsmanType type)
		{
			foreach (var slot in data.slotsSell)
			{
				if(slot.isFree)
				{  
					// Only idle or exercise-complete gym sportsmen of the requested type qualify.
					// Returns false when no slot is free or no such sportsman exists.
					PersonSportsman sportsman =
						LogicSportsmen.GetSportsman(type, RoomType.GYM, new []
						{
							PersonState.Idle, PersonState.ExerciseComplete
						});

					
					if(sportsman != null)
					{
						slot.sportsmanId = sportsman.id;
						slot.state = SportAgencySellSlot.State.Sell;
						slot.sportsmanType = sportsman.sportsmanType;
						slot.name = sportsman.name;
						return true;	
					}
				}
			}
			return false;
		}
         
        public void Sell_Click(int idx)
        {
            var slot = data.slotsSell[idx];
            // The slot is marked first, then one sportsman of that type is removed, and the view
            // refresh is delayed through Coroutiner.
            slot.Sell();
            epm.DropSelection();
			LogicSportsmen.RemoveSportsmen(slot.sportsmanType, 1, new SpendingInfo("SportAgency", slot.sportsmanType.ToString()));
            Coroutiner.DelayedInvoke(epm.UpdateView);
        }

        public void UnlockSell_Click(int idx)
        {
            // The slot unlocks only if the spend succeeds.
            if (PlayerProfile.SpendMoney(unlockSlotCost.ToItemPrice(), new SpendingInfo("SportAgency", "Unlock_Sell")))
            {
                data.slotsSell[idx].Unlock();
                epm.UpdateView();
            }
        }

        public int SportsmanPrice(SportsmanType type)
        {
	        // Example: a table value of 35 coins gives 35 × 1.5 = 52.5, rounded up to 53.
	        return Mathf.CeilToInt(DataTables.instance.sportsmen[type].coins*1.5f);
        }

        public void SellClaim_Click(int idx)
        {
            SportAgencySellSlot slot = data.slotsSell[idx];
            int price = SportsmanPrice(slot.sportsmanType);
            // Pays the slot's sportsman price in coins, then sends the sell event and empties the
            // slot.
            Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<Coins>(price), new SpendingInfo("SportAgency", slot.sportsmanType.ToString())));
            StaticEvent<SellSportsman.Delegate>.Send();
            slot.Empty();
            epm.UpdateView();
        }

		public void SellTimeOut(int idx)
		{
			if (data.slotsSell.Count > idx)
			{
				var slot = data.slotsSell[idx];
				// Clears the timer and marks the slot complete so that it can be claimed.
				slot.timer = null;
				slot.complete = true;
				epm.UpdateView();
			}
			else
			{
				Debug.LogError("SellTimeOut : wrong idx");
			}
		}

		public void BuyTimeOut(int idx)
        {
			if (data.slotsBuy.Count > idx)
			{
				data.slotsBuy[idx].isSold = false;
			    // Rerolls the slot with a random name and a type allowed at the current level.
			    data.RandomizeBuySlot(idx, PersonManager.GenerateRandomName, GetAvailableToBuySportsmans());
				epm.UpdateView();
			}
			else
			{
				Debug.LogError("BuyTimeOut : wrong idx");
			}
        }

	    public void Buy_Click(int idx)
	    {
		    var slot = data.slotsBuy[idx];
	        var sportsmanType = slot.type;
	        // When transfers are closed, only a message is shown and nothing is spent.
	        if (LogicSportsmen.acceptsTransfers)
	        {
                if (PlayerProfile.CanSpend(slot.cost.ToItemPrice(), false))
                {
                    if (PlayerProfile.SpendMoney(slot.cost.ToItemPrice(), new SpendingInfo("SportAgency", sportsmanType.ToString())))
                    {
                        slot.isSold = true;
                        LogicSportsmen.CreateSportsman(slot.type, slot.gender, new SpendingInfo("SportAgency", "SportAgency"), slot.name);
                        StaticEvent<BuySportsman.Delegate>.Send();
                    }
                }
                else
                {
                    // Asks only for the shortfall. Example: cost 500 with 320 coins in the wallet
                    // requests 180, and the callback retries the same slot after the exchange.
                    var cost = new Cost
                    {
                        type = Cost.CostType.CoinsOnly,
                        value = slot.cost.value - Wallet.GetAmountOf(CurrencyType.Coins)
                    };
                    epm.BuyCoinsForBucks(cost, new SpendingInfo("SportAgency", sportsmanType.ToString()),
                        () => { Buy_Click(idx); });
                }
            }
	        else
	        {
	            epm.CannotAddSportsmanMessage();
	        }

	    }

	    private void SellFromSlot(SportAgencySellSlot slot) 
	    {
			// Grants a fixed 1000 coins, and only from the Sell state; the view refreshes in
			// either case.
			if (slot.state == SportAgencySellSlot.State.Sell) 
			{
				slot.Empty();
				Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<Coins>(1000), 
					new SpendingInfo("SportAgency", "SportAgency")));
			}
			else
			{
				Debug.LogError("trying to sell from wrong slot state");
			}
			epm.UpdateView();
		}
	    
		public void RefreshBuySlots() 
        {
            data.RefreshBuySlots(PersonManager.GenerateRandomName, GetAvailableToBuySportsmans());
        }
        
		private void UpdateTimerCoroutine()
		{
			// Stopping the previous job keeps a single TimerJob running.
			if(timerCoroutine != null)
			{
				Coroutiner.StopCoroutine(timerCoroutine);
				timerCoroutine = null;
			}
			timerCoroutine = TimerJob ();
			Coroutiner.StartCoroutine(timerCoroutine);
		}
        
		private IEnumerator TimerJob()
		{
			// Checks once per frame while the buy timer runs; when the timer is null or at zero,
			// the buy slots are refreshed and a new job is started.
			while(timerBuySlots != null && timerBuySlots.SecondsToFinish > 0)
			{
				yield return null;
			}
            RefreshBuySlots ();
			UpdateTimerCoroutine();
		}

        #region Serialization
        public bool Deserialize(SportAgencySaveModel obj)
        {
            // Null data is kept as is and reported as a failed load; the timer job starts only
            // when data is present.
            data = obj;
			if (data != null)
				UpdateTimerCoroutine();
            return data != null;
        }

        public SportAgencySaveModel Serialize()
        {
	        return data;
        }

        public Priority LoadPriority { get { return Priority.Simple; } }

        public void OnPreLoad()
        {
        }

        public void InitDefaultData()
        {
            if (data == null)
                data = new SportAgencySaveModel();

            data = new SportAgencySaveModel();
	        // Fills default slots using the name generator and the types available at the current
	        // level, then starts the timer job.
	        data.InitDefaultItems(PersonManager.GenerateRandomName, GetAvailableToBuySportsmans());
			UpdateTimerCoroutine();
        }

        public Dictionary<SportsmanType, SportsmanData> GetAvailableToBuySportsmans()
        {
            // A type is available when an exercise that trains to it needs a level at or below the
            // player's. Sportsman_0 is always added; a duplicate does no harm because only
            // Contains is used.
            var availableSportmanTypes = DataTables.instance.sportExercises
                .Where(e => e.leverRequired <= PlayerProfile.level)
                .Select(e => e.trainTo)
                .Distinct()
                .ToList();
            availableSportmanTypes.Add(SportsmanType.Sportsman_0);

            return DataTables.instance.sportsmen
                .Where(p => availableSportmanTypes.Contains(p.Key))
                .ToDictionary(i => i.Key, i => i.Value);
        }

        public CanUseFeatureResult CanUseMyFeature
        {
            get
            {
                // The room dependency is checked before the level, so a club with expand level 0
                // reports DependencyLocked whatever the player's level.
                if (RoomManager.Get<SportClubRoom>().ExpandLevel == 0)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);

                if (PlayerProfile.level < DataTables.instance.balanceData.Agency.startLevel)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel,
                        DataTables.instance.balanceData.Agency.startLevel);

                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
            }
        }
        #endregion

        public bool isClubInEditMode { get { return EquipmentManager.isInEditMode; } }
        public bool isSportAgencyTutorialRunning { get { return LogicTutorial.IsTutorialRunning<SportAgencyTutorialSequence>(); } }

		public void OnLoaded(bool success)
        {
			if (success)
			{
				// Covers a successful load that left data null while the feature is usable.
				if(CanUseMyFeature.CanUse)
				{
					if (data == null)
					{
						Debug.LogError("LogicSportAgency : loaded with success, but data not inited. Going to init right now");
						InitDefaultData();
					}
				}
			}
        }
        
        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            if (CanUseMyFeature.CanUse)
            {
                if(data != null)
				{
					// Offline time is applied in seconds to the buy timer and to every running
					// sell-slot timer.
					float delta = (float)timePassedSinceSave.TotalSeconds;
					if(timerBuySlots != null)
						timerBuySlots.FastForward(delta);
					foreach(var slot in data.slotsSell)
					{
						if(slot.timer != null)
							slot.timer.FastForward(delta);
					}
					// logic migration
					while(slotsBuy.Count > 4)
						slotsBuy.RemoveAt(slotsBuy.Count - 1);
					
					// Restarts polling so that a timer already expired by the fast-forward is
					// handled on the next frame.
					UpdateTimerCoroutine();
				}
				else
				{
					Debug.LogError("LogicSportAgency.OnPostLoad : data is NULL, creating default");
					InitDefaultData();
				}
            }
        }

        void IPersistent.OnLoadSkipped()
        {
        }

        private void OnRoomSizeUpdated(Room room)
        {
            if (room.Type == RoomType.GYM)
                onRoomSizeUpdated?.Invoke(room);
        }
    }
}
