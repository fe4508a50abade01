/*
 * Maps a building's overhead state onto a single-action icon, using the enum ordinal as the index
 * into the background and icon sprite lists.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
	public struct OverheadUIDataBuildings
	{
		public enum State
		{
			RoomClubAvailable,
			RoomClubIsUnlocking,
			RoomClubIsReady,
			SportLaneQuestBoard,
			SportShop,
			SportAgency,
			RoomStorage,
			TimeQuestAgent,
			SportLaneQuestBoardCooldown
		}

		public State state;

		public void ApplyData(SingleActionIcon icon)
		{
			// A sprite is assigned only when its list exists, the index is in range and the slot
			// is non-null. Otherwise the previous sprite stays; for example, RoomStorage is index
			// 6, so a six-entry list leaves the background unchanged.
			if (icon.backgroundImages != null && icon.backgroundImages.array != null &&
			    ((int) state) < icon.backgroundImages.array.Length &&
			    icon.backgroundImages.array[(int) state] != null)
				icon.backgroundSprite = icon.backgroundImages.array[(int) state];

			if (icon.iconsImages != null && icon.iconsImages.array != null &&
			    ((int) state) < icon.iconsImages.array.Length &&
			    icon.iconsImages.array[(int) state] != null)
				icon.iconSprite = icon.iconsImages.array[(int) state];

			icon.levelSprite = null;
			icon.labelText = string.Empty;
		}
	}
}
