/*
 * Base for reward boxes. A subclass supplies a type and a reward generator, and Prepare
 * materialises the rewards once. Claim then runs OnClaimed and dispatches LootboxOpened before it
 * hands the positive-amount rewards to an IRewarder, so listeners still see the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public abstract class Lootbox {

		[Inject] public LootboxOpened LootboxOpened { get; set; }

		public abstract LootboxType Type { get; }
		public List<Reward> Rewards { get; protected set; }
		public bool Claimed { get; private set; }
		public Action OnClaimed { get; set; }
		public string Source { get; set; }
		public bool MaxPrize { get; set; }
		public bool DoNotGiveRewardsOnClaim { get; set; }
		[NotNull] protected abstract IEnumerable<Reward> GenerateRewards();

		public void Claim(IRewarder rewarder) {
			if (Claimed)
				return;
			
			// Set before the callbacks so that a second or re-entrant Claim returns early.
			Claimed = true;
			OnClaimed?.Invoke();
			LootboxOpened.Dispatch(this);

			if (DoNotGiveRewardsOnClaim)
				return;
			
			rewarder.GiveRewards(Rewards.Where(x => x.Amount > 0).ToArray());
		}

		public void Prepare() {
			Rewards = GenerateRewards().ToList();
		}

		public int GetAmountOf<T>() where T : ICurrency, new() {
			var currency = new T();
			return Rewards.FirstOrDefault(r => r is CurrencyReward && 
												((CurrencyReward) r).CurrencyType == currency.Type)?
				.Amount ?? 0;
		}

		public void ApplyModifier(LootboxModifier modifier) {
			modifier.ApplyTo(this);
		}

		protected StorableType RandomExpand() {
			var list = new List<StorableType> {
				new Brick(), new Cement(), new Ruler(), new Drill(),
				new Saw(), new ProductionHelmet(), new Ink(), new Hammer()
			};

			list.Shuffle();

			return list.First();
		}

		protected int RndRange(int min, int max) {
			// Max is inclusive because Unity's integer Range excludes its upper bound, so
			// RndRange(1, 2) calls Range(1, 3) and yields 1 or 2; with MaxPrize set it always
			// yields max.
			return MaxPrize ? max : UnityEngine.Random.Range(min, max + 1);
		}
	}
}
