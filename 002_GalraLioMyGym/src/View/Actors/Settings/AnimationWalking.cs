namespace GalraLio.MyGym.View.Actors.Settings
{
	/// <summary>
	/// Walking animation set chosen for a movement mode.
	/// </summary>
	public enum AnimationWalking
	{
		Default,
		Generic,
		Slow,
		Normal,
		Fast,
		Walk,
		Jog,
		Sprint
	}
}
