/*
 * A lootbox whose rewards are fixed at construction rather than rolled; Prepare just copies that
 * same list into a new one.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public class CustomLootbox : Lootbox {
		public CustomLootbox(LootboxType type, params Reward[] rewards) {
			Type = type;
			Rewards = rewards.ToList();
		}

		public override LootboxType Type { get; }

		protected override IEnumerable<Reward> GenerateRewards() {
			return Rewards;
		}
	}
}
