/*
 * Animates one storage slot for its edit mode and fills its hover hint. Turning edit mode on pops
 * in the sell button after a short random delay and starts an endless shake on the icon. Turning
 * it off shrinks the button away, hides it, and settles the icon back to zero rotation. When the
 * object is enabled, the hint text comes from the resource held by the slot's bound view model.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Storables.Views
{
	public class StorageItemView : MonoBehaviour
	{
		[EditorAssigned]
		[SerializeField] private Button sellButton;
		[EditorAssigned]
		[SerializeField] private Image icon;

		[SerializeField]
		[EditorAssigned]
		private float amplitude = 3;
		[EditorAssigned] 
		[SerializeField] 
		private int vibrato = 9;

		[SerializeField]
		[EditorAssigned]
		private float duration = 10;

		[Binding]
		public bool EditMode
		{
			set
			{
				// The random delay of up to 0.15 seconds staggers the pop-in across slots; From()
				// grows the button from zero to its current scale.
				if (value)
				{
					sellButton.gameObject.SetActive(true);

					//Animations
					sellButton.transform.DOScale(Vector3.zero, 0.25f).From().SetEase(Ease.OutBack).SetDelay(Random.value * 0.15f);
					// Existing icon tweens are killed first, so repeated enabling does not stack
					// several shakes on the icon.
					DOTween.Kill(icon.transform);
					shakeTween = icon.transform.DOShakeRotation(duration, Vector3.forward * amplitude, vibrato).SetLoops(-1, LoopType.Incremental);
				}
				else
				{
					//Animations
					sellButton.transform.DOScale(Vector3.zero, 0.25f)
						.SetDelay(Random.value * 0.15f)
						.OnComplete(() =>
						{
							// The scale is restored before hiding so that the next From() pop-in
							// grows toward full size rather than from zero to zero.
							sellButton.transform.localScale = Vector3.one;
							sellButton.gameObject.SetActive(false);
						});
					// The rotation is reset only when a shake was running, so turning off a mode
					// that was never on leaves the icon alone.
					if (shakeTween != null)
					{
						shakeTween.Kill();
						shakeTween = null;
						icon.transform.DORotate(Vector3.zero, 0.1f);
					}
				}
			}
		}

		private Tweener shakeTween;


		//Hint
		private void OnEnable()
		{
			var hint = GetComponent<View.UI.Base.UIHintBehaviour>();
			// Slots without a hint component or a storage item view model are skipped silently.
			if (!hint) return;

			var viewModel = GetComponent<UnityWeld.Binding.Template>().GetViewModel()
				as View.UI.Storables.Views.StorageItemViewModel;
			if (viewModel == null) return;

			hint.title = Storable.Name(viewModel.Resource.Type);
			hint.desc = Storable.Description(viewModel.Resource.Type);
		}

		
	}
}
