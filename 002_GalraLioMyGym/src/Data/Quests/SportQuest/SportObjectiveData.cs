/*
 * Sport objective that stores a sportsman type alongside the base counters.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
	public class SportObjectiveData : BaseQuestObjectiveData, IComparable<SportObjectiveData>
	{
		[JsonProperty]
		public SportsmanType sportsmanType;

		/// <summary>
		/// Sorting puts smaller iteration goals first. For example, goals 5 and 3 give 2, so 3
		/// sorts before 5.
		/// </summary>
		public int CompareTo(SportObjectiveData other)
		{
			return iterationsGoal - other.iterationsGoal;
		}
	}
}
