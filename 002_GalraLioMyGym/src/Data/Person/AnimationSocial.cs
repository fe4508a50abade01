namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Social (emote) animations a person can play; Random lets the view pick one.
	/// </summary>
	public enum AnimationSocial
	{
		Random,
		WaveShake,
		WavingHands,
		ApplauseHands,
		ProvideWorkout,
		TrainerHello,
		TrainerClapping,
		Thumbs_Up,
		ThinkingOverheadJoy,
		Encouraging,
		REFUSE
	}
}
