/*
 * Shows a short text message by fading a CanvasGroup in, holding it for showTime seconds, then
 * fading it out.
 */
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	[RequireComponent(typeof(CanvasGroup))]
	public class QuickMessagePanel : MonoBehaviour
	{
		[UnityEngine.Range(1, 5)]
		[UnityEngine.SerializeField]
		[EditorAssigned]
		private float showTime = 3f;

		[UnityEngine.SerializeField]
		[EditorAssigned]
		private Text text;

		private bool isActive;

		private bool isDisposed = false;

		[Binding]
		public void Show(string message)
		{
			// Calls made while a message is showing are dropped until the fade-out completes.
			if (isActive) return;
			isActive = true;

			text.text = message;
			var cg = GetComponent<CanvasGroup>();
			cg.FadeIn(.2f); 
			DOVirtual.DelayedCall(showTime, () =>
			{
				// Skips the fade-out if the panel was destroyed during the delay.
				if(!isDisposed)
					cg.FadeOut(.2f).OnComplete(() => { isActive = false; });
			});
		}

		void OnDestroy()
		{
			isDisposed = true;
		}
	}
}
