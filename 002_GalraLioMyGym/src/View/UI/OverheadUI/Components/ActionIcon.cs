/*
 * Abstract base for overhead action icons. It holds four sprite lists that the data structs index
 * into, and virtual members that do nothing here, so a subclass decides what each setter and
 * onClick actually change.
 */
using GalraLio.MyGym.CustomAssets.Lists;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	public abstract class ActionIcon : MonoBehaviour
	{
		public SpritesList backgroundImages;
		public SpritesList iconsImages;
		public SpritesList exerciseImages;
		public SpritesList levelImages;

		public virtual UnityEvent onClick => default;

		public virtual bool interactable { get; set; }

		public virtual Sprite backgroundSprite
		{
			set { }
		}

		public virtual Sprite levelSprite
		{
			set { }
		}

		public virtual Sprite iconSprite
		{
			set { }
		}

		public virtual string labelText
		{
			set { }
		}
	}
}
