/*
 * Strategy that alters a lootbox; Lootbox.ApplyModifier just delegates to ApplyTo.
 */
namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public abstract class LootboxModifier {
		public abstract void ApplyTo(Lootbox lootbox);
	}
}
