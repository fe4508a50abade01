namespace GalraLio.MyGym.View.Actors.Settings
{
	/// <summary>
	/// Gait of a moving character; each mode has its own speed (see CharacterActorSettings).
	/// </summary>
	public enum MovementMode
	{
		Normal,
		Slow,
		Fast,
		Go,
		Walk,
		Run,
		Sprint,
		Running,
		Running_PersonFast,
		Running_JuicerSpeedUp
	}
}
