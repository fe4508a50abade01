/*
 * Strange signal carrying the lootbox that was just claimed.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public class LootboxOpened : Signal<Lootbox> {}
}
