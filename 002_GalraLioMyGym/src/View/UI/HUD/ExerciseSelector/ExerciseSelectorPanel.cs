/*
 * A sliding panel that shows a workstation's name, three exercise slots and an equipment upgrade
 * button. UpdateIcons fills the slots from an EstateType, SetActiveMode switches every slot
 * between clickable and hide-button modes, and SetUpgradeStates forwards to the upgrade icon. The
 * selection and upgrade events are handed straight to the child buttons. Tapping any slot's hide
 * button shows the select-client message, and UpdateIcons and SetActiveMode hide it again.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Upgrades;
using static GalraLio.MyGym.Data.Stats;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.ExerciseSelector
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Exercise Selector Panel")]
    [DisallowMultipleComponent]
	public class ExerciseSelectorPanel : SlidingPanel
	{
		public string txtWorkstationName
		{
			set { genericView.SetText("WorkstationName", value); }
		}

		public string txtSelectClientMessage
		{
			set { genericView.SetText("SelectClientMessage", value); }
		}

		public bool activeSelectClientMessage
		{
			set { genericView.SetActive("SelectClientMessage", value); }
		}

		public ExerciseSelectorIcon exercise1 => genericView.GetComponent<ExerciseSelectorIcon>("Exercise1");

		public ExerciseSelectorIcon exercise2 => genericView.GetComponent<ExerciseSelectorIcon>("Exercise2");

		public ExerciseSelectorIcon exercise3 => genericView.GetComponent<ExerciseSelectorIcon>("Exercise3");

	    public UpgradeEquipmentIcon upgrade => genericView.GetComponent<UpgradeEquipmentIcon>("UpgradeButton");

        /// <summary>
        /// Adding passes the handler to the slot's button through SetButtonCallback. Removing calls
        /// ResetButtonCallback and does not use the handler it is given.
        /// </summary>
        public event Action exercise1SelectHandler
		{
			add { exercise1.itemButton.SetButtonCallback(value); }
			remove { exercise1.itemButton.ResetButtonCallback(); }
		}

		public event Action exercise2SelectHandler
		{
			add { exercise2.itemButton.SetButtonCallback(value); }
			remove { exercise2.itemButton.ResetButtonCallback(); }
		}

		public event Action exercise3SelectHandler
		{
			add { exercise3.itemButton.SetButtonCallback(value); }
			remove { exercise3.itemButton.ResetButtonCallback(); }
		}

        public event Action upgradeButtonHandler
        {
            add { upgrade.itemButton.SetButtonCallback(value); }
            remove { upgrade.itemButton.ResetButtonCallback(); }
        }

        private void Awake()
		{
		}

		/// <summary>
		/// Wires every slot's hide button to the message, then starts in inactive mode: no slot is
		/// clickable and each hide button is visible.
		/// </summary>
		protected void Start()
		{
			base.Start();
            exercise1.itemHideButton.SetButtonCallback(OnHideButtonClick);
			exercise2.itemHideButton.SetButtonCallback(OnHideButtonClick);
			exercise3.itemHideButton.SetButtonCallback(OnHideButtonClick);
			SetActiveMode(false);
		}

		/// <summary>
		/// Indices 0 to 2 map to the three slots. Any other index, negative ones included, returns
		/// null, and the loops in UpdateIcons and SetActiveMode use that null to stop.
		/// </summary>
		public ExerciseSelectorIcon GetExerciseSelectorIcon(int idx)
		{
			switch (idx)
			{
				case 0:
					return exercise1;
				case 1:
					return exercise2;
				case 2:
					return exercise3;
				default:
					return null;
			}
		}

		public ExerciseSelectorIcon this[int index]
		{
			get { return GetExerciseSelectorIcon(index); }
		}

		/// <summary>
		/// Walks the slots until GetExerciseSelectorIcon returns null. A slot is shown and filled
		/// only when the estate has a non-null exercise at that index, and is hidden otherwise.
		/// Example: with two exercises, slots 0 and 1 are filled and slot 2 is hidden.
		/// </summary>
		public void UpdateIcons(EstateType estateType)
		{
			activeSelectClientMessage = false;
			txtWorkstationName = Data.Loc.Get(estateType.locNameId);

			ExerciseSelectorIcon icon;
			var loopIdx = 0;
			while ((icon = GetExerciseSelectorIcon(loopIdx)) != null)
			{
			    if (loopIdx < estateType.exercises.Length && estateType.exercises[loopIdx] != null)
			    {
			        if (!icon.gameObject.activeSelf)
			        {
			            icon.gameObject.SetActive(true);
			        }
			        UpdateIcon(icon, estateType, estateType.exercises[loopIdx], exerciseSprites);
			    }
			    else
			    {
			        icon.gameObject.SetActive(false);
			    }

			    loopIdx++;
			}
		}

		public void SetActiveMode(bool value)
		{
			ExerciseSelectorIcon icon;
			var loopIdx = 0;
			while ((icon = GetExerciseSelectorIcon(loopIdx)) != null)
			{
				icon.activeMode = value;
				loopIdx++;
			}
			activeSelectClientMessage = false;
		}

	    public void SetUpgradeStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
	    {
            upgrade.SetStates(state, currentUpgradeLevel, nextUpgradeProfileLevel);
	    }

	    /// <summary>
	    /// Null when GUICollections has no exercise sprite list. UpdateIcon then leaves every
	    /// exercise icon sprite unchanged.
	    /// </summary>
	    private Sprite[] exerciseSprites => SingletonResource<GUICollections>.instance.exerciseSpritesList != null ? SingletonResource<GUICollections>.instance.exerciseSpritesList.array : null;

		/// <summary>
		/// The exercise sprite is replaced only when exercise.icon is a valid index, so an
		/// out-of-range index keeps the slot's earlier sprite. Stats are sorted, and stats[0] and
		/// stats[1] are both read, so the sorted list must hold at least two entries. The first
		/// stat is always shown. The second is shown only when its value is above 0: values 5 and 0
		/// show one stat cell, while 5 and 3 show two.
		/// </summary>
		private static void UpdateIcon(ExerciseSelectorIcon icon, EstateType estateType, Exercise exercise, Sprite[] exerciseSprites)
		{
			var textPack = SingletonResource<GUICollections>.instance.textIconsSmallLibrary;

			if (exerciseSprites != null && exercise.icon >= 0 && exercise.icon < exerciseSprites.Length)
			{
				icon.spriteExerciseIcon = exerciseSprites[exercise.icon];
			}
			icon.txtDuration = PrintHelper.ToShortTimeString(exercise.duration);

			var stats = exercise.stats.GetSorted();

			var statIcon = icon.statsGrid[0];
			if (!statIcon.gameObject.activeSelf)
			{
				statIcon.gameObject.SetActive(true);
			}
			statIcon.spriteStatIcon = textPack.GetStatIcon(stats[0].statIndex);
			statIcon.txtStatAmount = stats[0].statValue.ToString();

			statIcon = icon.statsGrid[1];
			if (stats[1].statValue > 0)
			{
				if (!statIcon.gameObject.activeSelf)
				{
					statIcon.gameObject.SetActive(true);
				}
				statIcon.spriteStatIcon = textPack.GetStatIcon(stats[1].statIndex);
				statIcon.txtStatAmount = stats[1].statValue.ToString();
			}
			else
			{
				statIcon.gameObject.SetActive(false);
			}
		}

		private void OnHideButtonClick()
		{
			activeSelectClientMessage = true;
		}
	}
}
