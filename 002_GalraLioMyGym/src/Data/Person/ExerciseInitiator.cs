namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Who started an exercise.
	/// </summary>
	public enum ExerciseInitiator
	{
		None,
		Player,
		Trainer,
		Auto,
		DebugAutoPlay
	}
}
