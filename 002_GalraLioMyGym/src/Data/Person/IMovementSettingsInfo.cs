using GalraLio.MyGym.View.Actors.Settings;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Read-only movement options; numRetries -1 retries without limit.
	/// </summary>
	public interface IMovementSettingsInfo
	{
		MovementMode mode { get; }
		bool blendAnimations { get; }
		int priorityDelta { get; }
		int numRetries { get; }
		float retryDelay { get; }
	}
}
