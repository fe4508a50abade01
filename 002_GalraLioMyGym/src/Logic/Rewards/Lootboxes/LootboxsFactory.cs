/*
 * Concrete lootbox tiers and the generator that builds them. The generators are iterators, so the
 * rolls happen when Prepare enumerates them and are then fixed in Rewards.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public class SmallLootbox : Lootbox {
		public override LootboxType Type => LootboxType.Small;

		protected override IEnumerable<Reward> GenerateRewards() {
			// Min equals max, so the amount is always 15 regardless of MaxPrize.
			yield return new CurrencyReward(RndRange(15, 15).Of<Coins>());
		}
	}

	public class MediumLootbox : Lootbox {
		public override LootboxType Type => LootboxType.Medium;

		protected override IEnumerable<Reward> GenerateRewards() {
			yield return new CurrencyReward(RndRange(30, 30).Of<Coins>());
		}
	}

	public class BigLootbox : Lootbox {
		public override LootboxType Type => LootboxType.Big;

		protected override IEnumerable<Reward> GenerateRewards() {
			yield return new CurrencyReward(RndRange(50, 50).Of<Coins>()); // coins

			// This is roughly a 10% chance. MaxPrize forces 2 FitBucks only when the roll
			// succeeds; it does not force the roll itself.
			if (UnityEngine.Random.value <= 0.1) { // FitBucks
				yield return new CurrencyReward(RndRange(1, 2).Of<FitBucks>());
			}
		}
	}

	public class LootboxGenerator : ILootboxGenerator {
		
		[Inject] public IInjectionBinder Binder { get; set; }

		public T Create<T>(bool withMaxPrize) where T : Lootbox, new() {
			var lootbox = new T();
			Binder.injector.Inject(lootbox);
			// MaxPrize has to be set before Prepare, since RndRange reads it during generation.
			lootbox.MaxPrize = withMaxPrize;
			lootbox.Prepare();
			return lootbox;
		}

		public CustomLootbox Prepare(CustomLootbox lootbox) {
			Binder.injector.Inject(lootbox);
			lootbox.Prepare();
			return lootbox;
		}
	}
}
