/*
 * Defines the JuiceQuests save component: quest data, and objective data paired with a juicer id
 * through a wrapper struct. The JSON-mapped quest, summary and objective models beside it have
 * private setters, which Json.NET fills because of their JsonProperty attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Quests.Juicer;



namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("JuiceQuests")]
	public class JuiceQuestsSaveModel : IComponentSave
	{
		public List<JuiceQuestData> questsData = new List<JuiceQuestData>();

		public List<JuiceQuestObjectiveDataWrapper> questsObjectiveData =
			new List<JuiceQuestObjectiveDataWrapper>();

		/// <summary>
		/// This is a struct, so reading an item from the list gives a copy. Any change must be
		/// stored back into the list.
		/// </summary>
		public struct JuiceQuestObjectiveDataWrapper
		{
			public int juicerId;
			public JuiceQuestObjectiveData data;

			public JuiceQuestObjectiveDataWrapper(int juicerId, JuiceQuestObjectiveData data)
			{
				this.juicerId = juicerId;
				this.data = data;
			}
		}
	}


	public class JuiceQuestSaveModel : QuestSaveModel
	{
		[JsonProperty("juicerId")]
		public int JuicerId { get; private set; }
	}


	public class JuiceQuestSummary
	{
		[JsonProperty("juicerId")]
		public int JuicerId { get; private set; }
		
		[JsonProperty("data")]
		public JuiceQuestObjectiveSaveModel Data { get; private set; }
	}


	public class JuiceQuestObjectiveSaveModel : QuestObjectiveSaveModel
	{
		[JsonProperty("amount")]
		public int Amount { get; set; }
	}
}
