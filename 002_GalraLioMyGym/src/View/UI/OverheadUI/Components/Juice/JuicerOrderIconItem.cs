using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components.Juice
{
	/// <summary>
	/// One ordered juice in the juicer's bubble: its icon, "held/needed" amount text and a check
	/// mark when enough is held.
	/// </summary>
	public class JuicerOrderIconItem : MonoBehaviour
	{
		public Image icon;
		public Text amountText;
		public GameObject checker;

		public bool isOn
		{
			set { gameObject.SetActive(value); }
		}

		public Sprite sprite
		{
			set
			{
				if (icon != null)
					icon.sprite = value;
			}
		}

		public string amount
		{
			set
			{
				if (amountText != null)
					amountText.text = value;
			}
		}

		public bool checkerOn
		{
			set
			{
				if (checker != null)
					checker.SetActive(value);
			}
		}
	}
}
