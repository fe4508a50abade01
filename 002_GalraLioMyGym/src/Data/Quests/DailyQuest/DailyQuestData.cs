/*
 * Saved daily quest: the task it asks for (type, exercise, equipment, related id), the iteration
 * goal, complexity, grade and rewards. The constructor fixes the base type to Daily.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
	[JsonObject(MemberSerialization.OptIn, IsReference = true)]
	public class DailyQuestData : BaseQuestData
	{
		[JsonProperty]
		public DailyQuestType dailyQuestType;
		[JsonProperty]
		public int iterationsGoal;
		[JsonProperty]
		public int relatedId;
		[JsonProperty]
		public Exercise exercise;
		[JsonProperty]
		public EstateType equipment;
		[JsonProperty]
		public float complexity;
		[JsonProperty]
		public int Grade;
		/// <summary>
		/// Coin and experience rewards start at -1 until they are assigned. The resource reward map
		/// starts empty rather than null.
		/// </summary>
		[JsonProperty]
		public int rewardCoins = -1;
		[JsonProperty]
		public int rewardExp = -1;
		[JsonProperty]
		public System.Collections.Generic.Dictionary<Logic.Storables.StorableType, int> rewardResource = new System.Collections.Generic.Dictionary<Logic.Storables.StorableType, int>();
		
		public DailyQuestData() : base(QuestType.Daily)
		{
		}
	}
}
