namespace GalraLio.MyGym.Logic.Trainers
{
	/// <summary>
	/// State of one client slot of a trainer.
	/// </summary>
	public enum TrainerClientType
	{
		Locked,
		Empty,
		InProgress,
		Done
	}
}
