/*
 * Maps a character's overhead state onto an action icon. The state's ordinal indexes the
 * background and icon sprite lists, except that Desire picks its icon and level images from
 * actionIcon and level. EnergyMember and the four body-part states show statRemaining as the
 * label.
 */
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
	public struct OverheadUIDataCharacter
	{

		public enum State
		{
			Gold,
			Busy,
			Question,
			Happy,
			Angry,
			Subscription,
			Complete,
			TrainerLevelup,
			MemberReturn,
			Energy,
			Bucks,
			Torso,
			Cardio,
			Arms,
			Legs,
			BecameSportsmen,
			TimequestNew,
			TimequestActive,
			Desire,
			EnergyMember,
			Timer,
			Idle,
			TrainerWorkMax,
			Bored
		}

		public State state;
		/// <summary>
		/// Index into exerciseImages, read only for Desire; a negative or out-of-range value leaves
		/// the icon sprite unchanged.
		/// </summary>
		public int actionIcon;
		public int level;
		public int timeout;
		public int statRemaining;
		
		public void ApplyData(ActionIcon icon)
		{
			if (icon.backgroundImages != null && icon.backgroundImages.array != null &&
			    ((int) state) < icon.backgroundImages.array.Length &&
			    icon.backgroundImages.array[(int) state] != null)
				icon.backgroundSprite = icon.backgroundImages.array[(int) state];

			// Desire ignores iconsImages; for example, actionIcon 2 and level 1 show exercise
			// sprite 2 with level sprite 1.
			if (state == State.Desire)
			{
				if (icon.exerciseImages != null && icon.exerciseImages.array != null &&
				    actionIcon >= 0 && actionIcon < icon.exerciseImages.array.Length)
					icon.iconSprite = icon.exerciseImages.array[actionIcon];

				if (icon.levelImages != null && icon.levelImages.array != null &&
				    level >= 0 && level < icon.levelImages.array.Length)
					icon.levelSprite = icon.levelImages.array[level];

				icon.labelText = string.Empty;
			}
			else if (state == State.EnergyMember)
			{
				if (icon.iconsImages != null && icon.iconsImages.array != null &&
				    ((int) state) < icon.iconsImages.array.Length)
					icon.iconSprite = icon.iconsImages.array[(int) state];

				icon.levelSprite = null;
				icon.labelText = statRemaining.ToString();
			}
			else
			{
				if (icon.iconsImages != null && icon.iconsImages.array != null &&
				    ((int) state) < icon.iconsImages.array.Length)
					icon.iconSprite = icon.iconsImages.array[(int) state];
				icon.levelSprite = null;

				// Torso, Cardio, Arms and Legs have ordinals 11 to 14 and show the remaining stat
				// as text; every other state here clears the label.
				if (state == State.Torso || state == State.Cardio || state == State.Arms || state == State.Legs)
					icon.labelText = statRemaining.ToString();
				else
					icon.labelText = string.Empty;
			}
		}
	}
}
