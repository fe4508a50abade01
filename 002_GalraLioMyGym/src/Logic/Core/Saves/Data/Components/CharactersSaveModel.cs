/*
 * Holds the saved characters as a list of person data, plus the storage level for sportsmen.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
	[SaveComponent ("Characters")]
	public class CharactersSaveModel : IComponentSave
	{
		[JsonProperty("personsData")]
		public List<PersonData> PersonsData {
			get;
			set;
		}

		[JsonProperty("sportsmenStorageLevel")]
		public int SportsmenStorageLevel {
			get;
			set;
		}
	}
}
