using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
	/// <summary>Makes a sub-list on a root object whose items are copies of a Resources prefab.</summary>
	public static class UIViewSubListFactory<TList, TItem>
		where TList : UIViewSubList<TItem>
		where TItem : UIBaseViewListItem
	{
		public static TList CreateUiList(Transform root, string itemPrefabPath)
		{
			var list = root.GetComponent<TList>();
			if (list == null)
				list = root.gameObject.AddComponent<TList>();
			list.itemsRoot = root;
			list.itemPrefab = Resources.Load<GameObject>(itemPrefabPath);
			return list;
		}
	}

	/// <summary>The names of the lane quests on offer (five slots).</summary>
	public class LaneQuestNamesList : UIViewSubList<LaneQuestNameItem>
	{
	}

	/// <summary>The objectives of the shown lane quest.</summary>
	public class LaneQuestObjectivesList : UIViewSubList<LaneQuestObjectiveItem>
	{
		public void SetObjectives(SportLaneQuestInfoViewData viewData)
		{
			UpdateItemsCount(viewData.objectives.Count);
			for (var i = 0; i < viewData.objectives.Count; i++)
				this[i].Set(viewData.objectives[i], viewData.isObjectivesCountShowing);
		}
	}

	/// <summary>The rewards of the shown lane quest.</summary>
	public class LaneQuestRewardsList : UIViewSubList<LaneQuestRewardItem>
	{
		public void SetReward(SportLaneQuestInfoViewData viewData)
		{
			UpdateItemsCount(viewData.rewards.Count);
			for (var i = 0; i < viewData.rewards.Count; i++)
				this[i].Set(viewData.rewards[i]);
		}
	}
}
