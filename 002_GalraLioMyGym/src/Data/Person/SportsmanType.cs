namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Grade of a sportsman; the data tables key sportsmen by these names.
	/// </summary>
	public enum SportsmanType
	{
		NONE = -1,
		Sportsman_0 = 0,
		Sportsman_1,
		Sportsman_2,
		Sportsman_3,
		Sportsman_4,
		Primary
	}
}
