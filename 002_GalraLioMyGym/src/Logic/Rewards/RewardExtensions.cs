/*
 * Maps a reward to its icon-with-amount view model. Only currency and resource rewards have one;
 * any other reward type yields null, which the caller must skip.
 */
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Rewards {
	public static class RewardExtensions {
		public static IconWithAmountViewModel ToViewModel(this Reward reward) {
			switch (reward) {
				case Types.CurrencyReward currencyReward:
					return new SingleCurrencyViewModel(currencyReward.Amount.Of(currencyReward.CurrencyType));
				case Types.ResourcesReward resourceReward:
					return new SingleResourceViewModel(new Resource(resourceReward.Resource, resourceReward.Amount));
				default:
					return null;
			}
		}
	}
}
