/*
 * Progress counters for one quest objective. The OptOut mode serializes every public field.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests
{
	[JsonObject(MemberSerialization = MemberSerialization.OptOut)]
	public abstract class BaseQuestObjectiveData
	{
		public int iterationsDone;
		public int iterationsGoal;

	}
}
