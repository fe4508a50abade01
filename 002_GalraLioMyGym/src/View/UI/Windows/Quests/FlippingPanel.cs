/*
 * Plays a card flip on the panel. A move out and back on local Z runs alongside a two-step Y
 * rotation, and the caller's callback fires at the midpoint while the panel is edge-on.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	public class FlippingPanel : MonoBehaviour
	{
		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected float flipSpeed = 1.1f;

		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected float moveSpeed = 1.1f;

		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected Ease ease = Ease.OutBack;

		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected Ease ease2 = Ease.OutBack;

		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected Ease moveEase = Ease.OutBack;

		[UnityEngine.SerializeField]
		[JetBrains.Annotations.EditorAssignedAttribute]
		protected float offsetValue = -50f;

		[Binding]
		public void Flip(Action callback)
		{
			// A second Flip while DOTween reports the transform as tweening is ignored, and its
			// callback never runs.
			if (DOTween.IsTweening(transform))
			{
				Debug.Log("Can't flip - already tweening");
				return;
			}

			var seq = DOTween.Sequence();
			seq.Append(transform.DOLocalMoveZ(offsetValue, moveSpeed).SetRelative().SetEase(moveEase));
			seq.Append(transform.DOLocalMoveZ(0f, moveSpeed).SetEase(moveEase));
			seq.Play();

			var seq2 = DOTween.Sequence();
			seq2.Append(transform.DORotate(Vector3.up * 90f, flipSpeed).SetEase(ease));
			seq2.AppendCallback(() =>
			{
				// From 90 degrees, the extra 180 gives 270; the relative 90 that follows ends at
				// 360, facing front again.
				transform.Rotate(Vector3.up, 180);
				callback();
			});
			seq2.Append(transform.DORotate(Vector3.up * 90f, flipSpeed).SetEase(ease2).SetRelative());

			seq2.Play();
		}
	}
}
