/*
 * Displays one row of the visitor quest list in one of three states: a normal quest with
 * objectives and rewards, a timer with a skip button, or a next-visitor preview. Each mode method
 * switches the visible state panel and fills only that state's elements. Setters such as
 * visitorName, time and skipPrice write straight to named child elements. Up to three objective
 * slots are drawn, with backgrounds coloured by objective count and check icons shown by completed
 * count.
 */
#region

using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace GalraLio.MyGym.View.UI.Quests {
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/Visitor Quests View Item")]
	public class VisitorQuestsViewItem : UIBaseViewListItem {
		public enum ItemType {
			Normal,
			Time,
			NextVisitor
		}

		public ItemType itemType { get; private set; }

		public string visitorName {
			set { txtNormalVisitorNameText = value; }
		}

		public string time {
			set { txtTimeTimerText = value; }
		}

		public int skipPrice {
			set { SetSkipPrice(value); }
		}

		/// <summary>
		/// Tints this row's own Image; false restores white.
		/// </summary>
		public bool isTrainerClient {
			set {
				GetComponent<Image>().color = value ? colorTrainerClient : Color.white;
			}
		}

		/// <summary>
		/// Selection is stored only as the active state of the NormalSelected element.
		/// </summary>
		public override bool selected {
			get { return genericView.GetActive("NormalSelected"); }
			set { genericView.SetActive("NormalSelected", value); }
		}

		/// <summary>
		/// Adding a handler sets it as the skip button callback. Removing any handler clears the
		/// button callback entirely, whatever handler is named.
		/// </summary>
		public event Action skipHandler {
			add { genericView.SetButtonCallback("TimeSkipButton", value); }
			remove { genericView.ResetButtonCallback("TimeSkipButton"); }
		}

		#region Sub elements

		protected bool activeNormalState {
			set { genericView.SetActive("NormalState", value); }
		}

		protected string txtNormalVisitorNameText {
			set { genericView.SetText("NormalVisitorNameText", value); }
		}

		protected QuestRewardView viewNormalReward {
			get { return genericView.GetComponent<QuestRewardView>("NormalReward"); }
		}

		protected bool activeTimeState {
			set { genericView.SetActive("TimeState", value); }
		}

		protected string txtTimeTimerText {
			set { genericView.SetText("TimeTimerText", value); }
		}

		protected bool activeTimeSkipButtonIcon {
			set { genericView.SetActive("TimeSkipButtonIcon", value); }
		}

		protected string txtTimeSkipButtonAmountText {
			set { genericView.SetText("TimeSkipButtonAmountText", value); }
		}

		protected bool activeNextVisitorState {
			set { genericView.SetActive("NextVisitorState", value); }
		}

		protected string txtNextVisitorStyleText {
			set { genericView.SetText("NextVisitorStyleText", value); }
		}

		#endregion

		protected void Awake() {
			base.Awake();
		}

		public void SetNormalMode(int objectivesCount, int objectivesCompleted, QuestRewards rewards, bool shouldBecomeSportsman) {
			SetMainState(ItemType.Normal);
			SetObjectivesCount(objectivesCount);
			SetObjectivesCompleted(objectivesCompleted);
			viewNormalReward.SetRewards(rewards, shouldBecomeSportsman);
		}

		public void SetTimerMode() {
			SetMainState(ItemType.Time);
		}

		public void SetNextVisitorMode(int nextVisitorStyle) {
			SetMainState(ItemType.NextVisitor);
			txtNextVisitorStyleText = nextVisitorStyle.ToString();
		}

		/// <summary>
		/// Only three slots exist. For example, 2 shows the icons on slots 1 and 2 and hides slot
		/// 3, and any value above 3 shows all three.
		/// </summary>
		void SetObjectivesCompleted(int value) {
			for (int i = 0; i < 3; i++) {
				genericView.SetActive("NormalTask" + (i + 1) + "Icon", i < value);
			}
		}

		/// <summary>
		/// Backgrounds of slots below the objective count use the enabled colour; the rest use the
		/// empty colour.
		/// </summary>
		void SetObjectivesCount(int value) {
			for (int i = 0; i < 3; i++) {
				genericView.GetComponent<Image>("NormalTask" + (i + 1) + "BgIcon").color =
					i < value ? questObjectiveEnabledColor : questObjectiveEmptyColor;
			}
		}

		/// <summary>
		/// A zero price shows the localized free text and hides the currency icon.
		/// </summary>
		void SetSkipPrice(int value) {
			if (value == 0) {
				txtTimeSkipButtonAmountText = Loc.Get("idFree");
				activeTimeSkipButtonIcon = false;
			} else {
				txtTimeSkipButtonAmountText = value.ToString();
				activeTimeSkipButtonIcon = true;
			}
		}

		/// <summary>
		/// Exactly one state panel is active afterwards, and itemType records which one.
		/// </summary>
		void SetMainState(ItemType itemType) {
			this.itemType = itemType;
			activeNormalState = itemType == ItemType.Normal;
			activeTimeState = itemType == ItemType.Time;
			activeNextVisitorState = itemType == ItemType.NextVisitor;
		}

		public Color questObjectiveEnabledColor;

		public Color questObjectiveEmptyColor;

		public Color colorTrainerClient = Color.cyan;
	}
}
