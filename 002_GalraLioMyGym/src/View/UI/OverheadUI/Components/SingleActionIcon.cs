/*
 * Builds the one-button action icon on top of ActionIcon. Clicks and interactable pass through to
 * button, and each sprite setter goes through SetSprite, which hides the image when given null.
 * The label hides itself on empty text. Every member simply does nothing when its field is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Overhead icon with one button: a background, an icon, an optional level badge and label.
	/// A null sprite hides its image; an empty label hides the label.
	/// </summary>
	public class SingleActionIcon : ActionIcon
	{
		public Button button;
		public Image backgroundImage;
		public Image iconImage;
		public Image levelImage;
		public Text label;

		/// <summary>
		/// This is null when no button is assigned, so code adding listeners has to check for null
		/// first.
		/// </summary>
		public override UnityEvent onClick => button != null ? button.onClick : null;

		public override bool interactable
		{
			get { return button != null && button.interactable; }
			set
			{
				if (button != null)
					button.interactable = value;
			}
		}

		public override Sprite backgroundSprite
		{
			set { SetSprite(backgroundImage, value); }
		}

		public override Sprite levelSprite
		{
			set { SetSprite(levelImage, value); }
		}

		public override Sprite iconSprite
		{
			set { SetSprite(iconImage, value); }
		}

		public override string labelText
		{
			set
			{
				if (label == null)
					return;
				label.text = value;
				label.gameObject.SetActive(!string.IsNullOrEmpty(value));
			}
		}

		/// <summary>
		/// Disabling only the Image component keeps its object, children and layout slot in place
		/// while no sprite is drawn.
		/// </summary>
		private static void SetSprite(Image image, Sprite sprite)
		{
			if (image == null)
				return;
			image.sprite = sprite;
			image.enabled = sprite != null;
		}

		[System.Serializable]
		public class Holder : OverheadIconInstanceHolder<SingleActionIcon>
		{
			public Holder() { }
			public Holder(SingleActionIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
		}
	}
}
