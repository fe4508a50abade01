/*
 * Presents one exercise slot of the selector through write-only properties and child lookups, each
 * addressing a part of the generic view by a string key. activeMode switches the slot between a
 * clickable state and a state where only its hide button is shown.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.ExerciseSelector
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Exercise Selector Icon")]
    [DisallowMultipleComponent]
    public class ExerciseSelectorIcon : UIGenericMonoBehaviour
	{
		public Sprite spriteExerciseIcon
		{
			set { genericView.SetSprite("ExerciseIcon", value); }
		}

		public Sprite spriteExerciseLevelIcon
		{
			set { genericView.SetSprite("ExerciseLevelIcon", value); }
		}

		public string txtDuration
		{
			set { genericView.SetText("Duration", value); }
		}

		/// <summary>
		/// Each of these getters looks the part up in genericView again on every access, because
		/// nothing is cached here.
		/// </summary>
		public StatsGrid statsGrid => genericView.GetComponent<StatsGrid>("StatsGrid");

		public StarsIcon stars => genericView.GetComponent<StarsIcon>("Stars");

		public UIGenericViewItem itemButton => genericView.GetComponent<UIGenericViewItem>("Button");

		public UIGenericViewItem itemHideButton => genericView.GetComponent<UIGenericViewItem>("HideButton");

		public bool activeHideButton
		{
			set { genericView.SetActive("HideButton", value); }
		}

		/// <summary>
		/// true makes the button interactable, turns on every Outline under it and hides the hide
		/// button. false does the reverse, so the hide button shows only while the main button
		/// cannot be clicked.
		/// </summary>
		public bool activeMode
		{
			set
			{
				itemButton.GetComponent<Button>().interactable = value;
				activeHideButton = !value;
				foreach (var outline in itemButton.GetComponentsInChildren<Outline>())
				{
					outline.enabled = value;
				}
			}
		}

		private void Awake()
		{
		}
	}
}
