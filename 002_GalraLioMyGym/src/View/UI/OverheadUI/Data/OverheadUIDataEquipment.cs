/*
 * Maps an equipment state onto a single-action icon, using the state's ordinal to index the
 * background and icon sprite lists, and clears the level sprite and label.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
	public struct OverheadUIDataEquipment
	{
		public enum State
		{
			Gold,
			Dirty,
			Broken,
			Complete,
			Mastering,
			GoldHappy,
			GoldCashRegister,
			VideoAd,
			Busy,
			HelpRequested,
			HelpReceived
		}

		public State state;
		
		public void ApplyData(SingleActionIcon icon)
		{
			if (icon.backgroundImages != null && icon.backgroundImages.array != null &&
			    ((int) state) < icon.backgroundImages.array.Length)
				icon.backgroundSprite = icon.backgroundImages.array[(int) state];

			// Unlike the background, a null icon slot is skipped, which keeps the earlier icon
			// sprite.
			if (icon.iconsImages != null && icon.iconsImages.array != null &&
			    ((int) state) < icon.iconsImages.array.Length &&
			    icon.iconsImages.array[(int) state] != null)
				icon.iconSprite = icon.iconsImages.array[(int) state];
			icon.levelSprite = null;
			icon.labelText = string.Empty;
		}
	}
}
