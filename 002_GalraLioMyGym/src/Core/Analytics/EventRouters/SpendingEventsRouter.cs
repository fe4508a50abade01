/*
 * Forwards currency spend and gain signals, lootbox contents and level-ups to the analytics money
 * and level calls. A lootbox is split per currency, Coins and FitBucks, and each currency produces
 * a gain event only when the box holds a positive amount of it. Signals use the payload of
 * currency name, amount and spending info, and gains add a flag.
 */
using System;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Analytics.EventRouters {
	public class UserSpentSomething : Signal<string, int, SpendingInfo> {
	}
	
	public class UserGainedSomething : Signal<string, int, SpendingInfo, bool> {
	}
	
	public class SpendingEventsRouter : AnalyticEventsRouter {

		[Inject]
		public UserSpentSomething UserSpentSomething { get; set; }
		
		[Inject]
		public UserGainedSomething UserGainedSomething { get; set; }
		
		[Inject]
		public LootboxOpened LootboxOpened { get; set; }
		
		[Inject]
		public LevelUpSignal LevelUpSignal { get; set; }
		
		[Inject]
		public GameStarted GameStarted { get; set; }

		protected override void Subscribe() {
			UserSpentSomething.AddListener(OnUserSpendingOccured);
			UserGainedSomething.AddListener(OnUserGainedSomething);
			LevelUpSignal.AddListener(OnLevelUp);
			LootboxOpened.AddListener(OnLootboxOpened);
		}

		private void OnLevelUp(int level) {
			Analytics.SetCurrentLevel(level);
		}

		private void OnLootboxOpened(Lootbox lootbox) {
			HandleLootboxCurrency<Coins>(lootbox);
			HandleLootboxCurrency<FitBucks>(lootbox);
		}
		
		/// <summary>
		/// A new T is built only to read its currency Type for the name. The spending info records
		/// the source "Lootbox" and the lootbox's own Source.
		/// </summary>
		private void HandleLootboxCurrency<T>(Lootbox lootbox) where T : Currency<T>, new() {
			int amount = lootbox.GetAmountOf<T>();
			if (amount > 0) {
				Analytics.AddMoneyEvent(new T().Type.ToString(), amount, 
					new SpendingInfo("Lootbox", lootbox.Source), false);
			}
		}

		private void OnUserGainedSomething(string cur, int value, SpendingInfo info, bool inApp) {
			// The inApp argument is not passed on; the event is always sent with false.
			Analytics.AddMoneyEvent(cur, value, info, false);
		}

		private void OnUserSpendingOccured(string cur, int value, SpendingInfo info) {
			Analytics.SpendMoneyEvent(cur, value, info);
		}

		protected override void Unsubscribe() {
			UserSpentSomething?.RemoveListener(OnUserSpendingOccured);
			UserGainedSomething?.RemoveListener(OnUserGainedSomething);
			LevelUpSignal?.RemoveListener(OnLevelUp);
			LootboxOpened?.RemoveListener(OnLootboxOpened);
		}
		
	}
}
