/*
 * Gates ad requests and displays behind the player's level, using thresholds from DataTables, and
 * passes them on to the Advertisements singleton. Start subscribes to level-up, daily-activity and
 * achievement-claim events. Each of these may show an interstitial at its configured placement,
 * and CleanUp removes the same three subscriptions. Rewarded videos keep Game.NoReloadAfterPause
 * set while the ad is shown. The flag is cleared in the completion callback, or at once if the
 * show call fails, and finished views are reported to analytics.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine.Advertisements;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public class LogicAdvertisements : LogicComponent<PresentationAdvertisements, LogicAdvertisements>
	{
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public LevelUpSignal LevelUpSignal { get; set; }
		[Inject] public IWallet Wallet { get; set; }
		[Inject] public Core.Game Game { get; set; }
		[Inject] public AchievementClaimed AchievementClaimed { get; set; }

		protected override void Start()
		{
			base.Start();

			// The level-up signal is null-checked here and in CleanUp, but AchievementClaimed is
			// used without a check, so it has to be bound.
			LevelUpSignal?.AddListener(OnLevelUp);

			// In the first game session (count 0) an interstitial is only preloaded, and that
			// still needs the start level. Later sessions try to show the friend-visit placement
			// when the player meets its minimum level.
			if (Game.GameStateGameCount == 0)
			{
				RequestInterstitial();
			}
			else
			{
				var placement = DataTables.instance.InterstitialAdsPlacements.FriendVisit;
				if (PlayerProfile.level >= placement.MinLevel)
				{
					RequestShowInterstitial(placement.PlacementStr);
				}
			}
			
			// A static event keeps this handler until CleanUp removes it. Subscribing twice
			// without a CleanUp in between would fire the handler twice.
			StaticEvent<Achievements.CompleteDailyActivity.Delegate>.Event += OnCompleteDailyActivityEvent;
			AchievementClaimed.AddListener(OnAchievementClaimedSignal);
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			LevelUpSignal?.RemoveListener(OnLevelUp);
			StaticEvent<Achievements.CompleteDailyActivity.Delegate>.Event -= OnCompleteDailyActivityEvent;
			AchievementClaimed.RemoveListener(OnAchievementClaimedSignal);
		}

		private void OnLevelUp(int lvl)
		{
			// Every level-up requests a rewarded video. An interstitial is requested only when the
			// profile level equals the start level exactly: with start level 5 it is requested on
			// reaching 5, not on reaching 6.
			Advertisements.instance.RequestRewardedVideo();

			if (PlayerProfile.level == DataTables.instance.InterstitialAdsSettings.StartLevel)
			{
				Advertisements.instance.RequestInterstitial();
			}
		}

		public bool IsRewardedVideoAvailable(string placement, bool useFallbackToReward = false)
		{
			// The TV box placement has its own level gate on top of the global rewarded-video
			// start level. Both gates must pass before Advertisements is asked.
			if (placement == DataTables.instance.AdvertisementBalance.placementTVBox)
			{
				if (PlayerProfile.level < DataTables.instance.AdvertisementBalance.enableOnTVLevel)
				{
					return false;
				}
			}
			if (PlayerProfile.level < DataTables.instance.RewardedVideoGlobalsConfig.StartLevel)
			{
				return false;
			}
			return Advertisements.instance.IsRewardedVideoAvailable(placement, useFallbackToReward);
		}

		public void RequestRewardedVideo()
		{
			Advertisements.instance.RequestRewardedVideo();
		}

		public bool ShowRewardedVideo(System.Action<bool, Cost> callback, string placement)
		{
			// The flag stays true while the ad is shown. It is cleared in the callback, or right
			// away when the show call returns false.
			Game.NoReloadAfterPause = true;
			bool res = Advertisements.instance.ShowRewardedVideo((result, count, currencyName, eCpm) =>
			{
				Game.NoReloadAfterPause = false;
				if (result == ShowResult.Finished)
				{
					SendRewardedVideoAnalytics(placement, eCpm);
				}

				// The callback runs only when the ad reports a currency name. The name is matched
				// by substring, with FitBucks checked first: "Coins" with count 50 gives
				// Cost(CoinsOnly, 50, 1), and unmatched names give bucks.
				if (currencyName != null)
				{
					var costType = Cost.CostType.BucksOnly;
					if (currencyName.Contains("FitBucks"))
					{
						costType = Cost.CostType.BucksOnly;
					}
					else if (currencyName.Contains("Coins"))
					{
						costType = Cost.CostType.CoinsOnly;
					}
					else
					{
						costType = Cost.CostType.BucksOnly;
					}

					callback(result == ShowResult.Finished, new Cost(costType, count, 1));
				}
				return;
			}, placement);
			if (!res)
			{
				Game.NoReloadAfterPause = false;
			}
			return res;
		}

		public bool ShowRewardedVideo(System.Action<bool> callback, string placement)
		{
			Game.NoReloadAfterPause = true;
			bool res = Advertisements.instance.ShowRewardedVideo((result, count, currencyName, eCpm) =>
			{
				Game.NoReloadAfterPause = false;
				if (result == ShowResult.Finished)
				{
					SendRewardedVideoAnalytics(placement, eCpm);
				}

				// Unlike the other overload, this callback runs for every result, passing true
				// only for ShowResult.Finished.
				callback(result == ShowResult.Finished);
				return;
			}, placement);
			if (!res)
			{
				Game.NoReloadAfterPause = false;
			}
			return res;
		}

		/// <summary>
		/// Below the interstitial start level nothing is preloaded.
		/// </summary>
		public void RequestInterstitial()
		{
			if (PlayerProfile.level >= DataTables.instance.InterstitialAdsSettings.StartLevel)
			{
				Advertisements.instance.RequestInterstitial();
			}
		}

		public bool IsInterstitialAvailable(string placement)
		{
			if (PlayerProfile.level < DataTables.instance.InterstitialAdsSettings.StartLevel)
			{
				return false;
			}
			return Advertisements.instance.IsInterstitialAvailable(placement);
		}

		public bool RequestShowInterstitial(string placement)
		{
			// The same start-level gate as the preload; below it no show is attempted and false is
			// returned.
			if (PlayerProfile.level < DataTables.instance.InterstitialAdsSettings.StartLevel)
			{
				return false;
			}
			if (Advertisements.instance.ShowInterstitial(placement))
			{
				return true;
			}

			return false;
		}

		public void RequestShowPromo(string placement)
		{
			Advertisements.instance.ShowPromoAsync(placement);
		}

		public void ConfirmRewardedAd(Cost reward)
		{
			// A reward of type None is only logged. Any other reward is converted to an item price
			// and granted through the profile under the RewardedVideo spending tag.
			if (reward.type != Cost.CostType.None)
			{
				PlayerProfile.AddPriceAsReward(reward.ToItemPrice(), new SpendingInfo("RewardedVideo", "RewardedVideo"), true, true);
			}
			else
			{
				Debug.LogWarning("LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
			}
		}

		private void SendRewardedVideoAnalytics(string placement, double eCpm)
		{
			GameEventParam[] param;
			// The Ad Source parameter is sent only when a placement is known.
			if (placement != null)
			{
				param = new GameEventParam[]
				{
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)),
					new GameEventParam("Current Coins", Wallet.GetAmountOf(CurrencyType.Coins)),
					new GameEventParam("Ad Source", placement),
					new GameEventParam("eCpm", eCpm)
				};
			}
			else
			{
				param = new GameEventParam[] {
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)),
					new GameEventParam("Current Coins", Wallet.GetAmountOf(CurrencyType.Coins)),
					new GameEventParam("eCpm", eCpm)
				};
			}
			Analytics.GameEvent("Watch VideoAd", param);
		}

		private void OnCompleteDailyActivityEvent()
		{
			var placement = DataTables.instance.InterstitialAdsPlacements.DailyQuestClaim;
			// Each placement carries its own minimum level, checked here before the global
			// start-level check inside RequestShowInterstitial.
			if (PlayerProfile.level >= placement.MinLevel)
			{
				RequestShowInterstitial(placement.PlacementStr);
			}
		}

		private void OnAchievementClaimedSignal()
		{
			var placement = DataTables.instance.InterstitialAdsPlacements.AchievementClaim;
			if (PlayerProfile.level >= placement.MinLevel)
			{
				RequestShowInterstitial(placement.PlacementStr);
			}
		}

		public Task ShowPromoAsync(string offerPlacement)
		{
			return Advertisements.instance.ShowPromoAsync(offerPlacement);
		}
	}
}
