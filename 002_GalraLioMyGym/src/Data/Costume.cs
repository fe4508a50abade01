/*
 * Holds one CSV row, with each field bound to a column by its CSVName header, linking a texture id
 * and mesh id to a view type, body part, gender and race.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using static GalraLio.MyGym.Data.Person.PersonAppearance;

namespace GalraLio.MyGym.Data
{
	public class Costume
	{
		[CSVName("Any View Type")] public bool anyViewType;
		[CSVName("View Type")] public ViewType viewType;
		[CSVName("View Type Index")] public int viewTypeIndex;
		[CSVName("Part Type")] public BodyPart.PartType partType;
		[CSVName("Gender")] public Gender gender;
		[CSVName("Any Race")] public bool anyRace;
		[CSVName("Race")] public Race race;
		[CSVName("Texture Id")] public int textureId;
		[CSVName("Mesh Id")] public int meshId;
	}
}
