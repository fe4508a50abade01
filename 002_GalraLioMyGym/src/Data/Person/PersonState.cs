namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Life cycle of a person in the gym; None is the default of a state never set.
	/// </summary>
	public enum PersonState
	{
		None,
		Spawning,
		Entering,
		InQueue,
		Idle,
		WorkoutPending,
		Workout,
		ExerciseComplete,
		Refused,
		Leaving,
		Sentenced
	}
}
