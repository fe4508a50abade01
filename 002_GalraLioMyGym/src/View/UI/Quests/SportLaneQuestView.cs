/*
 * Drives the lane quest window. Named child elements of the generic view are wired in Awake; then
 * callers push SportLaneQuestInfoViewData and quest name lists in, and clicks go back out through
 * delegates, Actions and UnityEvents. SetQuestInfo chooses between the normal panel (objectives,
 * rewards and a countdown) and the cooldown panel (next objectives and a skip price). Every frame,
 * the countdown text and skip price are refreshed from the timer and skippable stored by the
 * latest SetQuestInfo call.
 */
using System;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;

namespace GalraLio.MyGym.View.UI.Quests {
	public class SportLaneQuestView : UIBaseView {
		public delegate void OnQuestSelectedDelegate(int questIndex);

		/// <summary>
		/// Called with the index of a clicked quest name; Awake invokes it without a null check, so
		/// it must be assigned before a name can be clicked.
		/// </summary>
		public OnQuestSelectedDelegate onQuestSelected;

		public Action onClaimButtonPressed {
			set { genericView.SetButtonCallback("claimButton", value); }
		}

		public Action onHelpButtonPressed {
			set { genericView.SetButtonCallback("helpButton", value); }
		}

		public float progress {
			set { genericView.SetSliderValue("sliderProgress", value); }
		}

		public bool progressOn {
			set { genericView.SetActive("sliderProgress", value); }
		}

		public CanvasGroup sequenceRewardCanvas {
			get { return genericView.GetComponent<CanvasGroup>("sequenceRewardOn"); }
		}

		public Action onByCompleteButtonPressed;

		private LaneQuestNamesList _namesList;
		private LaneQuestObjectivesList _objectivesList;
		private LaneQuestObjectivesList _nextObjectivesList;
		private LaneQuestRewardsList _rewardsList;
		private ISkippable _skippable;

		public UnityEvent onOpen = new Button.ButtonClickedEvent();
		public UnityEvent onSkipCooldown = new UnityEvent();

		private CostViewSubList _cooldownCostView;

		public Vector2 sequenceRewardPos {
			get { return genericView.GetTransform("sequenceRewardImage").position; }
		}

		public bool sequenceRewardOn {
			set { genericView.SetActive("sequenceRewardOn", value); }
		}

		public Color normalQuestNameColor;

		public Color claimedQuestNameColor;

		public Reward sequenceReward {
			set { SetReward(value); }
		}

		/// <summary>
		/// Currency rewards show the bucks sprite; any other reward type shows the platinum icon.
		/// Both show the reward amount.
		/// </summary>
		void SetReward(Reward reward) {
			if (reward is CurrencyReward) {
				SequenceRewardImage = SingletonResource<GUICollections>.instance.GetSpriteBucks();
				SequenceRewardValue = reward.Amount;
			} else {
				SequenceRewardImage = Icons.Currencies.IconByType(CurrencyType.Platinum);
				SequenceRewardValue = reward.Amount;
			}
		}

		int SequenceRewardValue {
			set { genericView.SetText("sequenceReward", value.ToString()); }
		}

		Sprite SequenceRewardImage {
			set { genericView.SetSprite("sequenceRewardImage", value); }
		}

		/// <summary>
		/// Creates the four sub-lists from their item prefab paths and caches the cooldown cost
		/// view; these must exist before SetQuestInfo, SetQuestNames or the selection methods run.
		/// </summary>
		protected void Awake() {
			base.Awake();

			_namesList = UIViewSubListFactory<LaneQuestNamesList, LaneQuestNameItem>
				.CreateUiList(genericView.GetTransform("questNamesRoot"), "UI/ListViewItems/QuestNameItem");
			_objectivesList = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>
				.CreateUiList(genericView.GetTransform("objectivesRoot"), "UI/ListViewItems/QuestObjectiveItem");
			_nextObjectivesList = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>
				.CreateUiList(genericView.GetTransform("nextObjectivesRoot"), "UI/ListViewItems/QuestObjectiveItem");
			_rewardsList = UIViewSubListFactory<LaneQuestRewardsList, LaneQuestRewardItem>
				.CreateUiList(genericView.GetTransform("rewardsRoot"), "UI/ListViewItems/QuestRewardItem");
			_cooldownCostView = genericView.GetComponent<CostViewSubList>("cooldownCostView");

			// The optional close callback is notified before the window hides.
			genericView.SetButtonCallback("btnClose", () => {
				OnClosedByUserClick_Callback?.Invoke();
				Hide();
			});

			_namesList.OnItemSelected_Callback += v => {
				onQuestSelected(v.idx);
			};
			
			genericView.SetButtonCallback("skipCooldownButton", () =>
			{
				onSkipCooldown.Invoke();
			});
		}

		public void SetQuestInfo(SportLaneQuestInfoViewData viewData) {
			_skippable = viewData.skippable;
			// Only the active mode's lists are refreshed; the other mode's content stays as it was
			// and is hidden by the panel toggles below.
			if (viewData.showCooldownQuestInfo) {
				_nextObjectivesList.SetObjectives(viewData);
				_cooldownCostView.Mediator.SetView(_skippable);
				genericView.SetActive("laneQuestTimerPanel", false);
				genericView.SetActive("laneQuestTimer", false);
				// Fills the skip price immediately instead of waiting for the next Update.
				UpdateSkipCost();
			} else {
				SetRewardsVisibility(viewData.isRewardsHidden);
				_objectivesList.SetObjectives(viewData);
				_rewardsList.SetReward(viewData);
				// Only this branch replaces the stored timer; the cooldown branch keeps whichever
				// timer was set before.
				_timer = viewData.DurationTimer;
				
				genericView.SetActive("laneQuestTimerPanel", true);
				genericView.SetActive("laneQuestTimer", true);
			}

			genericView.SetText("selectedQuestName", viewData.questName);
			genericView.SetActive("claimButton", viewData.isClaimButtonEnabled);
			genericView.SetActive("helpButton", false);
			genericView.SetActive("completeLabel", viewData.isCompletedLabelShown);
			// The completed label and the button area are never shown together.
			genericView.SetActive("buttonsPlaceholder", !viewData.isCompletedLabelShown);
			genericView.SetActive("skipCooldownButton", true);

			genericView.SetText("characterTextBubble", viewData.bubbleText);
			genericView.SetText("laneQuestsHeader", viewData.laneQuestHeaderText);
			genericView.SetText("cooldownResultDescription", viewData.cooldownResultDescription);
			genericView.SetActive("cooldownQuestViewPanel", viewData.showCooldownQuestInfo);
			genericView.SetActive("questNamesRoot", !viewData.showCooldownQuestInfo);
			genericView.SetActive("normalQuestViewPanel", !viewData.showCooldownQuestInfo);

			// The claim button's tween runs only while the quest is completed.
			genericView.GetComponent<LeanTweenTransform>("claimButton").enabled = viewData.isCompleted;
		}

		void SetRewardsVisibility(bool isRewardsHidden) {
			genericView.SetActive("rewardsRoot", !isRewardsHidden);
			genericView.SetActive("rewardsLabel", !isRewardsHidden);
		}

		/// <summary>
		/// Always shows five name slots. For example, three names make slots 0 to 2 active and 3 to
		/// 4 inactive; names past the fifth are ignored.
		/// </summary>
		public void SetQuestNames(string[] names, int selectedQuestIndex) {
			genericView.SetActive("questNamesRoot", true);
			int listCount = 5;
			_namesList.UpdateItemsCount(listCount);
			for (int i = 0; i < _namesList.Count(); i++) {
				_namesList[i].idx = i;
				if (i < names.Length) {
					_namesList[i].panelState =
						(i == selectedQuestIndex ? LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Normal);
					_namesList[i].questName = names[i];
				} else
					_namesList[i].panelState = LaneQuestNameItem.PanelState.Inactive;
			}
		}

		/// <summary>
		/// Returns false and changes nothing when the slot is inactive. Otherwise it selects that
		/// slot and resets the other active slots to Normal, leaving inactive ones untouched.
		/// </summary>
		public bool SetSelectedQuest(int index) {
			LaneQuestNameItem target = _namesList[index];
			if (target.panelState == LaneQuestNameItem.PanelState.Inactive) {
				//Fail: user clicked on inactive quest name
				return false;
			}

			for (int i = 0; i < _namesList.Count(); i++) {
				if (_namesList[i].panelState != LaneQuestNameItem.PanelState.Inactive)
					_namesList[i].panelState = (i == index ?
						LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Normal);
			}
			return true;
		}

		/// <summary>
		/// Updates only the overlap of the states array and the slots; claimed quests get the
		/// claimed colour and all others get the normal colour.
		/// </summary>
		public void SetQuestComplete(LaneQuestNameItem.QuestState[] states) {
			for (int i = 0; i < Mathf.Min(states.Length, _namesList.Count()); i++) {
				_namesList[i].questState = states[i];
				_namesList[i].questNameColor = states[i] == LaneQuestNameItem.QuestState.Claimed
					? claimedQuestNameColor
					: normalQuestNameColor;
			}
		}

		/// <summary>
		/// onOpen fires before the base show logic runs.
		/// </summary>
		protected override void OnShow() {
			onOpen.Invoke();
			base.OnShow();
		}

		public override WindowType Type {
			get { return new WindowTypes.SportLaneQuest(); }
		}

		[UsedImplicitly]
		void Update()
		{
			UpdateTimerPanel();
			UpdateSkipCost();
		}

		void UpdateSkipCost()
		{
			// A missing cost or bucks amount is shown as 0.
			if (_skippable != null && genericView.GetActive("cooldownQuestViewPanel"))
				genericView.SetText("skipCooldownCost", _skippable.SkipCost?.FitBucks()?.Amount.ToString() ?? "0");
		}

		TimerFloat _timer;

		void UpdateTimerPanel()
		{
			if (_timer == null)
				return;
			genericView.SetText("laneQuestTimer", PrintHelper.GetTimeString(_timer.TimeSpan));
		}

		public void HideQuestNames()
		{
			genericView.SetActive("questNamesRoot", false);
		}
	}
}
