/*
 * Defines the VisitorQuests save component, built the same way as JuiceQuests: quest data, plus
 * objective data paired with a visitor id. Next to it are JSON models for a visitor quest, a
 * summary and an objective. The objective model records the exercise, accumulated experience and
 * coin rewards, equipment upgrade level, reward type, exercise type and visitor quest type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Base;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("VisitorQuests")]
	public class VisitorQuestsSaveModel : IComponentSave
	{
		public List<VisitorQuestData> questsData = new List<VisitorQuestData>();

		public List<VisitorQuestObjectiveDataWrapper> questsObjectiveData =
			new List<VisitorQuestObjectiveDataWrapper>();

		/// <summary>
		/// This is a struct, so reading an item from the list gives a copy. Any change must be
		/// stored back into the list.
		/// </summary>
		public struct VisitorQuestObjectiveDataWrapper
		{
			public int visitorId;
			public VisitorQuestObjectiveData data;

			public VisitorQuestObjectiveDataWrapper(int visitorId, VisitorQuestObjectiveData data)
			{
				this.visitorId = visitorId;
				this.data = data;
			}
		}
	}


	public class VisitorQuestSaveModel : QuestSaveModel
	{
		/// <summary>
		/// Adds the visitor id to the shared quest fields from QuestSaveModel.
		/// </summary>
		[JsonProperty("visitorId")]
		public int VisitorId { get; private set; }
	}


	/// <summary>
	/// Pairs a visitor id with one objective under the keys visitorId and data.
	/// </summary>
	public class VisitorQuestSummary
	{
		[JsonProperty("visitorId")]
		public int VisitorId { get; private set; }

		[JsonProperty("data")]
		public VisitorQuestObjectiveSaveModel Data { get; private set; }
	}


	public class VisitorQuestObjectiveSaveModel : QuestObjectiveSaveModel
	{
		[JsonProperty("exercise")]
		public Exercise Exercise { get; private set; }

		[JsonProperty("accumulatedExperienceReward")]
		public int AccumulatedExperienceReward { get; private set; }

		[JsonProperty("accumulatedCoinsReward")]
		public int AccumulatedCoinsReward { get; private set; }

		[JsonProperty("equipmentUpgradeLevel")]
		public int EquipmentUpgradeLevel { get; private set; }

		[JsonProperty("rewardType")]
		public QuestRewardType RewardType { get; private set; }

		[JsonProperty("exerciseType")]
		public ExerciseType ExerciseType { get; private set; }

		/// <summary>
		/// The base objective model has no type key, so this type key does not clash with anything
		/// there.
		/// </summary>
		[JsonProperty("type")]
		public VisitorQuestType Type { get; private set; }
	}
}
