/*
 * Reward that adds a currency to the wallet. Its base amount comes from the currency, or 0 when
 * none was given, in which case giving does nothing.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;

namespace GalraLio.MyGym.Logic.Rewards.Types {
	public class CurrencyReward : Reward {
		
		public readonly ICurrency Currency;
		public readonly SpendingInfo SpendingInfo;
		public readonly bool IsInApp;

		[Inject] public IWallet Wallet { get; set; }
		[Inject] public UserGainedSomething UserGainedSomething { get; set; }
		
		public override RewardType Type => RewardType.Currency;
		public CurrencyType CurrencyType => Currency.Type;
		
		public CurrencyReward([CanBeNull] ICurrency currency, 
			SpendingInfo spendingInfo = null,
			bool isInApp = false): base(currency?.Amount ?? 0) {
			Currency = currency;
			SpendingInfo = spendingInfo;
			IsInApp = isInApp;
		}

		protected override void GiveInternal() {
			if (Currency == null) {
				return;
			}
			Wallet.Add(Currency);
			// Only non-in-app coin gains count toward the coin-earning achievement event.
			if (!IsInApp && CurrencyType == CurrencyType.Coins) {
				StaticEvent<Achievements.EarnCoins.Delegate, int>.Send(Amount);
			}
			
			// The gain is dispatched only when spending info accompanies the reward.
			if (SpendingInfo != null) {
				UserGainedSomething.Dispatch(CurrencyType.ToString(), Amount,
					SpendingInfo, IsInApp);
			}
		}
	}
}
