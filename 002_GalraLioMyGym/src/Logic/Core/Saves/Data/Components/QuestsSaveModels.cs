/*
 * Provides base JSON models shared by quest kinds (type, iterations done, new and claimed flags)
 * and by objectives (iterations done and goal). Their private setters are filled by Json.NET
 * through JsonProperty.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Quests.Juicer;



namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
	/// <summary>
	/// Json.NET writes $id for each instance and a $ref when the same instance occurs again.
	/// </summary>
	[JsonObject(IsReference = true)]
	public abstract class QuestSaveModel
	{
		[JsonProperty("type")]
		public QuestType Type { get; private set; }

		[JsonProperty("iterationsDone")]
		public int IterationsDone { get; private set; }

		[JsonProperty("isNew")]
		public bool IsNew { get; private set; }
		[JsonProperty("claimed")]
		public bool Claimed { get; private set; } 
    }


	public abstract class QuestObjectiveSaveModel
	{
		[JsonProperty("iterationsDone")]
		public int IterationsDone { get; private set; }

		[JsonProperty("iterationsGoal")]
		public int IterationsGoal { get; private set; }
	}
}
