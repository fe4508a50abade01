/*
 * Analytics listener that reports every LootboxOpened dispatch as a "LootboxOpened" game event.
 * The event carries the source, type, player level and the amounts of resources, coins and
 * FitBucks.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public class LootboxEventsRouter : AnalyticEventsRouter {
		
		[Inject] public LootboxOpened LootboxOpened { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

		protected override void Subscribe() {
			LootboxOpened.AddListener(OnLootboxOpened);
		}
		
		private void OnLootboxOpened(Lootbox lootbox) {
			var analyticsParams = new List<GameEventParam> {
				new GameEventParam("Source", lootbox.Source),
				new GameEventParam("Type", lootbox.Type),
				new GameEventParam("PlayerLevel", PlayerProfile?.level)
			};
			
			// This is a null-conditional chain, so with no reward list the whole parameter value
			// is null rather than zero.
			analyticsParams.Add(new GameEventParam("Resources", lootbox.Rewards?
				.FindAll(t => t is ResourcesReward)
				.Sum(t => t.Amount)));

			var coinsAmount = lootbox.GetAmountOf<Coins>();
			// Negative currency amounts are reported as 0, and a box without coins also reports 0.
			analyticsParams.Add(new GameEventParam("Coins", coinsAmount > 0
				? coinsAmount : 0));
			
			var fitBucksAmount = lootbox.GetAmountOf<FitBucks>();
			analyticsParams.Add(new GameEventParam("FitBucks", fitBucksAmount > 0
				? fitBucksAmount : 0));

			Analytics.GameEvent("LootboxOpened", analyticsParams.ToArray());
		}

		protected override void Unsubscribe() {
			// Tolerates a signal that was never injected.
			LootboxOpened?.RemoveListener(OnLootboxOpened);
		}
	}
}
