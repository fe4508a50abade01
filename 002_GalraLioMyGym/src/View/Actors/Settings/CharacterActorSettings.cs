using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Settings
{
	/// <summary>
	/// Tuning shared by all character actors: walking speed per MovementMode (indexed by the
	/// mode's value, clamped to the last entry), turning speeds and selection feedback.
	/// </summary>
	[CreateAssetMenu]
	public class CharacterActorSettings : ScriptableObject
	{
		public float[] movementSpeeds = { 1.5f, 1f, 2.5f, 1.5f, 1.5f, 3f, 4.5f, 3f, 4.5f, 4.5f };
		public float moveStartRotationSpeed = 720f;
		public float interactionRotationSpeed = 360f;
		public float rotateToCameraSpeed = 360f;
		public float selectionPingTime = 0.2f;
		public Vector3 selectionPingScale = new Vector3(1.1f, 1.1f, 1.1f);
		public string velocityAnimatorParameterName = "Velocity";
		public string portraitMaterialPolicyName = "Portrait";

		public int velocityAnimatorParameterHashId => Animator.StringToHash(velocityAnimatorParameterName);
	}
}
