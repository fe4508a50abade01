/*
 * Extends the base sport quest view data with lane-quest display settings: header text, reward and
 * objective-count visibility, and a cooldown panel. The lane quest's state picks the mode.
 * Tutorial and progress accumulation show the normal quest view. Waiting for new quests switches
 * to the cooldown view, replaces the quest name, hides rewards and disables claiming.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;

namespace GalraLio.MyGym.View.UI.Quests
{
	public class SportLaneQuestInfoViewData : BaseSportQuestInfoViewData<Data.Quests.SportQuest.SportLaneQuestData, SportObjectiveLogic<Data.Quests.SportQuest.SportObjectiveData>, Data.Quests.SportQuest.SportObjectiveData>
	{
		public string bubbleText;
		public string laneQuestHeaderText;
		public bool isRewardsHidden;
		public bool isCompletedLabelShown;
		public string cooldownResultDescription;
		public bool showCooldownQuestInfo;
		public ISkippable skippable;

		public TimerFloat DurationTimer;

		public SportLaneQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager, LaneQuestLogic laneQuest, ISkippable skippable, TimerFloat durationTimer) : base(quest, sportsmanManager)
		{
			this.skippable = skippable;
			DurationTimer = durationTimer;
			// A state not listed here leaves these fields at their defaults, for example
			// showCooldownQuestInfo false.
			switch (laneQuest.State)
			{
				case LaneQuestState.Tutorial:
				{
					laneQuestHeaderText = Loc.Get("laneQuestApplyForChamp");
					showCooldownQuestInfo = false;
					isRewardsHidden = false;
					isObjectivesCountShowing = true;
					break;
				}
				case LaneQuestState.ProgressAccumulation:
				{
					laneQuestHeaderText = Loc.Get("laneQuestApplyForChamp");
					showCooldownQuestInfo = false;
					isRewardsHidden = false;
					isObjectivesCountShowing = true;
					break;
				}
				case LaneQuestState.WaitForNewQuests:
				{
					laneQuestHeaderText = Loc.Get("laneQuestEventsEnded");
					// After a failed accumulation the description repeats the events-ended text;
					// otherwise it shows the success header.
					cooldownResultDescription = laneQuest.IsLastProgressAccumulationFailed
						? Loc.Get("laneQuestEventsEnded")
						: Loc.Get("laneQuestSuccessHeader");

					questName = "Next objectives";
					showCooldownQuestInfo = true;
					isRewardsHidden = true;
					isClaimButtonEnabled = false;
					isObjectivesCountShowing = false;
					break;
				}
			}
			// Set after the switch so that every state reflects whether the quest was already
			// claimed.
			isCompletedLabelShown = quest.Claimed;
		}
	}
}
