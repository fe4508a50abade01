using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Single action icon with a second button that offers to multiply the reward (after a
	/// video), and a mark shown while a multiplier is already active.
	/// </summary>
	public class SingleActionIconWithRewardMultiplier : SingleActionIcon
	{
		public Button rewardMultiplierButton;
		public GameObject activeMultiplierMark;

		public Button.ButtonClickedEvent onRewardMultiplierClick =>
			rewardMultiplierButton != null ? rewardMultiplierButton.onClick : null;

		/// <summary>Shows the offer to multiply the reward.</summary>
		public bool RewardMultiplier
		{
			set
			{
				if (rewardMultiplierButton != null)
					rewardMultiplierButton.gameObject.SetActive(value);
			}
		}

		/// <summary>Shows that the reward is already multiplied.</summary>
		public bool ActiveMultiplier
		{
			set
			{
				if (activeMultiplierMark != null)
					activeMultiplierMark.SetActive(value);
			}
		}
	}
}
