using System;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	/// <summary>
	/// Tweens this object between editor-set states (local position, scale, rotation and, with a
	/// CanvasGroup, alpha): RunTween(n) moves from wherever it is to state n over that state's
	/// time. RunTween() goes to defaultState. CancelTween(n) stops a tween running towards state
	/// n without calling its completion.
	/// </summary>
	public class LeanTweenTransform : MonoBehaviour
	{
		[Serializable]
		public class State
		{
			public Vector3 localPosition;
			public Vector3 localScale = Vector3.one;
			public Vector3 localEulerAngles;
			public float alpha = 1f;
			public float time = 0.3f;
			public LeanTweenType ease = LeanTweenType.easeOutBack;
		}

		public State[] states = new State[0];
		public int defaultState = 1;

		private int runningId = -1;
		private int runningState = -1;

		public void RunTween() => RunTween(defaultState);

		public void RunTween(int state, Action onComplete = null)
		{
			if (state < 0 || state >= states.Length)
			{
				Debug.LogError($"LeanTweenTransform {name}: no state {state}");
				onComplete?.Invoke();
				return;
			}
			CancelRunning();
			var target = states[state];
			var fromPosition = transform.localPosition;
			var fromScale = transform.localScale;
			var fromRotation = transform.localRotation;
			var toRotation = Quaternion.Euler(target.localEulerAngles);
			var group = GetComponent<CanvasGroup>();
			var fromAlpha = group != null ? group.alpha : 1f;
			runningState = state;
			var tween = LeanTween.value(gameObject, t =>
			{
				transform.localPosition = Vector3.LerpUnclamped(fromPosition, target.localPosition, t);
				transform.localScale = Vector3.LerpUnclamped(fromScale, target.localScale, t);
				transform.localRotation = Quaternion.Slerp(fromRotation, toRotation, t);
				if (group != null)
					group.alpha = Mathf.Lerp(fromAlpha, target.alpha, t);
			}, 0f, 1f, target.time).setEase(target.ease).setOnComplete(() =>
			{
				runningId = -1;
				runningState = -1;
				onComplete?.Invoke();
			});
			runningId = tween.id;
		}

		public void CancelTween(int state)
		{
			if (runningState == state)
				CancelRunning();
		}

		private void CancelRunning()
		{
			if (runningId >= 0)
				LeanTween.cancel(runningId);
			runningId = -1;
			runningState = -1;
		}

		private void OnDisable() => CancelRunning();
	}
}
