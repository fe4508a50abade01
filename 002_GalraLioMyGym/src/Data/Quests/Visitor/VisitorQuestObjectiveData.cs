using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests.Visitor
{
	/// <summary>
	/// Subquest that should be completed for VisitorQuest to end.
	/// </summary>
	public class VisitorQuestObjectiveData : BaseQuestObjectiveData
	{
		/// <summary>
		/// None until the objective kind is set.
		/// </summary>
		public VisitorQuestType type = VisitorQuestType.None;

		public ExerciseType exerciseType;
		
		public Exercise exercise;

		public int equipmentUpgradeLevel;

		/// <summary>
		/// Experience and coins gathered toward the objective's payout.
		/// </summary>
		public int accumulatedExperienceReward;

		public int accumulatedCoinsReward;
	}
}
