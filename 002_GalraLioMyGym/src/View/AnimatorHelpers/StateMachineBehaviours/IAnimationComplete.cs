namespace GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours
{
	/// <summary>
	/// A component told by AnimationCompleteStateBehaviour when an animator state finishes, with
	/// the number of loops played.
	/// </summary>
	public interface IAnimationComplete
	{
		void OnAnimationComplete(int loopCount);
	}
}
