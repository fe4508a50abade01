/*
 * Forwards clicks from up to five optional buttons to four public UnityEvents, which are wired
 * once in Awake. The Use* calls activate one button of a slot and hide the other. The *Active
 * setters only change interactable, and rotateEnabled shows or hides the rotate button. Every
 * helper skips unassigned buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Overhead buttons over equipment being placed: the left slot holds cancel or sell, the right
	/// slot confirm or cancel, plus rotate. The Use* calls choose what each slot shows; the
	/// *Active flags make a button clickable. Both cancel buttons raise onCancelClick.
	/// </summary>
	public class EquipmentPlacementIcon : MonoBehaviour
	{
		public Button leftCancelButton;
		public Button leftSellButton;
		public Button rightConfirmButton;
		public Button rightCancelButton;
		public Button rotateButton;

		/// <summary>
		/// These fields are readonly, so listeners may be added and removed but the events are
		/// never replaced.
		/// </summary>
		public readonly UnityEvent onCancelClick = new UnityEvent();
		public readonly UnityEvent onConfirmClick = new UnityEvent();
		public readonly UnityEvent onRotateClick = new UnityEvent();
		public readonly UnityEvent onSellClick = new UnityEvent();

		private void Awake()
		{
			Listen(leftCancelButton, onCancelClick);
			// Both cancel buttons feed the same event, so listeners do not need to know which slot
			// was clicked.
			Listen(rightCancelButton, onCancelClick);
			Listen(leftSellButton, onSellClick);
			Listen(rightConfirmButton, onConfirmClick);
			Listen(rotateButton, onRotateClick);
		}

		public void UseLeftCancelButton() => ShowLeft(leftCancelButton);
		public void UseLeftSellButton() => ShowLeft(leftSellButton);
		public void UseRightConfirmButton() => ShowRight(rightConfirmButton);
		public void UseRightCancelButton() => ShowRight(rightCancelButton);

		/// <summary>
		/// This one setter drives both cancel buttons, whichever of them is shown.
		/// </summary>
		public bool cancelActive
		{
			set
			{
				SetInteractable(leftCancelButton, value);
				SetInteractable(rightCancelButton, value);
			}
		}

		public bool confirmActive
		{
			set { SetInteractable(rightConfirmButton, value); }
		}

		public bool sellActive
		{
			set { SetInteractable(leftSellButton, value); }
		}

		public bool rotateActive
		{
			set { SetInteractable(rotateButton, value); }
		}

		/// <summary>
		/// Unlike rotateActive, this setter hides the button entirely instead of only blocking
		/// clicks.
		/// </summary>
		public bool rotateEnabled
		{
			set
			{
				if (rotateButton != null)
					rotateButton.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Comparing each button to the chosen one shows it and hides its slot partner. For
		/// example, UseLeftSellButton activates sell and deactivates the left cancel button.
		/// </summary>
		private void ShowLeft(Button shown)
		{
			SetShown(leftCancelButton, leftCancelButton == shown);
			SetShown(leftSellButton, leftSellButton == shown);
		}

		private void ShowRight(Button shown)
		{
			SetShown(rightConfirmButton, rightConfirmButton == shown);
			SetShown(rightCancelButton, rightCancelButton == shown);
		}

		private static void SetShown(Button button, bool shown)
		{
			if (button != null)
				button.gameObject.SetActive(shown);
		}

		private static void SetInteractable(Button button, bool interactable)
		{
			if (button != null)
				button.interactable = interactable;
		}

		private static void Listen(Button button, UnityEvent target)
		{
			if (button != null)
				button.onClick.AddListener(() => target.Invoke());
		}

		[System.Serializable]
		public class Holder : OverheadIconInstanceHolder<EquipmentPlacementIcon>
		{
			public Holder() { }
			/// <summary>
			/// This passes the prefab, an optional owner and the persistent flag through to the
			/// base holder.
			/// </summary>
			public Holder(EquipmentPlacementIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
		}
	}
}
