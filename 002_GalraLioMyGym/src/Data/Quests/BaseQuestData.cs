/*
 * Saved state shared by every quest kind: the claim and delete flags, progress, an optional timer,
 * and a type fixed by the constructor. Only fields marked JsonProperty are written. IsReference
 * keeps a quest that is reachable from several places as one instance after loading.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.View;

namespace GalraLio.MyGym.Data.Quests
{
	[JsonObject(MemberSerialization.OptIn, IsReference = true)]
	public abstract class BaseQuestData
	{
		[JsonProperty]
		public bool claimed;
		[JsonProperty]
		public bool deleted;
		[JsonProperty]
		public QuestType type;
		[JsonProperty]
		public bool isNew = true;
		[JsonProperty]
		public int iterationsDone;
		[JsonProperty]
		public TimerFloat timer;
		[JsonProperty]
		public bool shouldBecomeSportsman;
		
		public BaseQuestData(QuestType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Returns an empty string when there is no timer.
		/// </summary>
		public string GetTime()
		{
			if (timer == null)
			{
				return string.Empty;
			}
			return PrintHelper.GetTimeString(timer.TimeSpan);
		}
	}
}
