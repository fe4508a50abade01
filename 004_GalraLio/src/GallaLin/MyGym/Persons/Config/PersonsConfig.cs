/*
 * Holds the costume table for persons. CostumesConfig is filled from configuration under the
 * "costumes" key, and each CostumeConfig row is read from the CSV columns named by its CSVName
 * attributes.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace  GallaLin.MyGym.Persons.Config
{
	public class PersonsConfig
	{
		[ConfigProperty(Key = "costumes")]
		public CostumeConfig[] CostumesConfig { get; set; }
		
		/// <summary>
		/// One costume row; its any-flags let it match every view type or every race.
		/// </summary>
		public class CostumeConfig
		{
			[CSVName("Any View Type")]
			public bool anyViewType;
			[CSVName("View Type")]
			public PersonAppearance.ViewType viewType;
			[CSVName("View Type Index")]
			public int viewTypeIndex;
			[CSVName("Part Type")]
			public PersonAppearance.BodyPart.PartType partType;
			[CSVName("Gender")]
			public PersonAppearance.Gender gender;
			[CSVName("Any Race")]
			public bool anyRace;
			[CSVName("Race")]
			public PersonAppearance.Race race;
			[CSVName("Texture Id")]
			public int textureId;
			[CSVName("Mesh Id")]
			public int meshId;
		}
	}
}
