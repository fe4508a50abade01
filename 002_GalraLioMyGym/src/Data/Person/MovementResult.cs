namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Outcome of a character's move towards a destination.
	/// </summary>
	public enum MovementResult
	{
		Complete,
		Completed,
		Stopped,
		Failed,
		Stuck,
		WrongDestination,
		UpdatedDestination,
		NoNavMesh,
		TargetTooClose,
		OutdoorAbortion,
		NavmeshAgentFailure
	}
}
