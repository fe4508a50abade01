/*
 * One language entry in the settings, showing a name and an icon. A click on the Button on this
 * same object reports this item through the inherited click callback.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	public class SettingsLanguagesListItem : UIBaseViewListItem
	{
		protected void Awake()
		{
			base.Awake();
			var button = this.GetComponent<Button>();

			// Without a Button on this object, the item still shows its data but never reports
			// clicks.
			if (button != null)
			{
				button.onClick.AddListener(() => {
					if (this.OnClickCallback != null)
					{
						this.OnClickCallback(this);
					}
				});
			}
		}

		public string languageName { set { this.genericView.SetText("languageNameLabel", value); } }

		public Sprite languageIcon { set { this.genericView.SetSprite("languageIconImage", value); } }
	}
}
