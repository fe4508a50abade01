/*
 * Moves the content rect (or the icon's own rect) every frame while the component is enabled, with
 * the time measured from OnEnable.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Single action icon that animates its content while shown: VerticalFading rises and fades
	/// out over fadeTime; JumpingTimer bounces up and down.
	/// </summary>
	public class AnimatedActionIcon : SingleActionIcon
	{
		public enum AnimationType
		{
			None,
			VerticalFading,
			JumpingTimer,
		}

		public AnimationType animationType;
		public RectTransform content;
		public float fadeTime = 1.5f;
		public float riseDistance = 40f;
		public float jumpHeight = 10f;
		public float jumpPeriod = 0.6f;

		private float elapsed;

		/// <summary>
		/// Resetting on enable restarts the animation each time the icon is shown.
		/// </summary>
		private void OnEnable() => elapsed = 0f;

		private void Update()
		{
			elapsed += UnityEngine.Time.deltaTime;
			var target = content != null ? content : transform as RectTransform;
			if (target == null)
				return;
			switch (animationType)
			{
				case AnimationType.VerticalFading:
					// A non-positive fadeTime jumps straight to the end state. For example, with
					// fadeTime 1.5 and riseDistance 40, at 0.75 s t is 0.5, the content sits 20 up
					// and alpha is 0.5.
					var t = fadeTime > 0 ? Mathf.Clamp01(elapsed / fadeTime) : 1f;
					target.anchoredPosition = new Vector2(target.anchoredPosition.x, riseDistance * t);
					var group = GetComponent<CanvasGroup>();
					if (group != null)
						group.alpha = 1f - t;
					break;
				case AnimationType.JumpingTimer:
					var phase = jumpPeriod > 0 ? elapsed / jumpPeriod : 0f;
					// The absolute sine gives one bounce per jumpPeriod, peaking at jumpHeight
					// halfway through each period.
					target.anchoredPosition = new Vector2(target.anchoredPosition.x, jumpHeight * Mathf.Abs(Mathf.Sin(phase * Mathf.PI)));
					break;
			}
		}
	}
}
