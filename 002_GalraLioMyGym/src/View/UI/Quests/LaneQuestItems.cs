using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Quests
{
	/// <summary>
	/// One lane quest name slot: its name in a colour, its look (normal, selected or inactive) and
	/// the quest's state (new, completed or claimed), each look and state being a part of its view.
	/// </summary>
	public class LaneQuestNameItem : UIBaseViewListItem
	{
		public enum PanelState { Normal, Selected, Inactive }

		public enum QuestState { New, Completed, Claimed }

		private PanelState panel;
		private QuestState quest;

		public PanelState panelState
		{
			get { return panel; }
			set
			{
				panel = value;
				genericView.SetActive("normal", value == PanelState.Normal);
				genericView.SetActive("selected", value == PanelState.Selected);
				genericView.SetActive("inactive", value == PanelState.Inactive);
				genericView.SetActive("questName", value != PanelState.Inactive);
			}
		}

		public QuestState questState
		{
			get { return quest; }
			set
			{
				quest = value;
				genericView.SetActive("completed", value == QuestState.Completed);
				genericView.SetActive("claimed", value == QuestState.Claimed);
			}
		}

		public string questName
		{
			set { genericView.SetText("questName", value); }
		}

		public Color questNameColor
		{
			set
			{
				var label = genericView.GetComponent<Text>("questName");
				if (label != null)
					label.color = value;
			}
		}
	}

	/// <summary>One objective row: the sportsman icon and, when shown, the count.</summary>
	public class LaneQuestObjectiveItem : UIBaseViewListItem
	{
		public void Set(SportQuestObjectiveViewData data, bool showCount)
		{
			genericView.SetSprite("icon", data.icon);
			genericView.SetActive("count", showCount);
			genericView.SetText("count", data.countText);
		}
	}

	/// <summary>One reward row: the reward icon and amount.</summary>
	public class LaneQuestRewardItem : UIBaseViewListItem
	{
		public void Set(SportQuestRewardViewData data)
		{
			genericView.SetSprite("icon", data.icon);
			genericView.SetText("count", data.countTxt);
		}
	}
}
