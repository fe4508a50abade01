/*
 * Defines the JSON shape of the DailyQuests save component: the quest list and a per-type value in
 * lastClaimed. DailyQuestSaveModel names the JSON keys of one daily quest. The version-28
 * converter renames the lastClaimed keys and the dailyQuestType values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using UnityEngine;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("DailyQuests")]
	public class DailyQuestsSaveModel : IComponentSave
	{
		public List<DailyQuestData> questsData = new List<DailyQuestData>();

		/// <summary>
		/// Keys are DailyQuestType values, which Json.NET writes by enum name.
		/// </summary>
		public Dictionary<DailyQuestType, double> lastClaimed = new Dictionary<DailyQuestType, double>();
    }
	
	
	public class DailyQuestSaveModel : QuestSaveModel
	{
		/// <summary>
		/// Reward fields are -1 when the JSON has no value for them.
		/// </summary>
		[JsonProperty("rewardCoins")]
		public int RewardCoins { get; set; } = -1;
		
		[JsonProperty("rewardExp")]
		public int RewardExp { get; set; } = -1;

		[JsonProperty("dailyQuestType")]
		public DailyQuestType DailyQuestType { get; set; }

		[JsonProperty("iterationsGoal")]
		public int IterationsGoal { get; set; }

		[JsonProperty("relatedId")]
		public int RelatedId { get; set; }

		[JsonProperty("exercise")]
		public Exercise Exercise { get; set; }

		[JsonProperty("equipment")]
		public GalraLio.MyGym.Data.Estate.EstateType Equipment { get; set; }

		[JsonProperty("complexity")]
		public float Complexity { get; set; }
	}
}
