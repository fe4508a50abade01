using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Single action icon that can draw attention: Shaking rocks it side to side in bursts.
	/// </summary>
	public class SingleActionAnimatedIcon : SingleActionIcon
	{
		public enum Animations
		{
			None,
			Shaking,
		}

		public Animations curAnimation;
		public float shakeAngle = 12f;
		public float shakeFrequency = 4f;
		public float burstPeriod = 2f;

		private float elapsed;

		private void Update()
		{
			elapsed += UnityEngine.Time.deltaTime;
			var angle = 0f;
			// Shakes during the first half second of every burst period, then rests.
			if (curAnimation == Animations.Shaking && burstPeriod > 0 && elapsed % burstPeriod < 0.5f)
				angle = shakeAngle * Mathf.Sin(elapsed * shakeFrequency * 2f * Mathf.PI);
			transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}
