using System;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// How an exercise ran relative to the game being open.
	/// </summary>
	[Flags]
	public enum ExerciseFlags
	{
		None = 0,
		StartsInOffline = 1,
		EndsInOffline = 2,
		Skipped = 4,
		Restored = 8
	}
}
