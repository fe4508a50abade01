/*
 * Grants a one-time FitBucks reward when the player first connects Facebook and finishes syncing
 * in main game mode. Initialize subscribes to the network state signal and the context removal
 * signal, and removal of the game mode context unsubscribes both. On a qualifying change it gives
 * the reward and sets the profile flag so the reward is not paid again. It then requests an
 * immediate save and reports an analytics event with the player's level.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using UnityEngine;

using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Core.Social
{
	public class FacebookBonusListener
	{
		[Inject]
		public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }

		[Inject]
		public GameModeContextRemoved GameModeContextRemoved { get; set; }

		[Inject]
		public Game Game { get; set; }

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public ISocialManager SocialManager { get; set; }

		[Inject]
		public IAnalytics Analytics { get; set; }

		[Inject]
		public IRewarder Rewarder { get; set; }

		[Inject]
		public SaveRequested SaveRequested { get; set; }

		/// <summary>
		/// Must run after injection, because it uses the injected signals.
		/// </summary>
		public void Initialize()
		{
			SocialNetworkStateChanged.AddListener(OnNetworkStateChanged);
			GameModeContextRemoved.AddListener(OnGameModeContextRemoved);
		}

		private void OnGameModeContextRemoved()
		{
			SocialNetworkStateChanged?.RemoveListener(OnNetworkStateChanged);
			GameModeContextRemoved?.RemoveListener(OnGameModeContextRemoved);
		}

		private void OnNetworkStateChanged(SocialNetworkType socialNetworkType, SocialNetworkState loginResult)
		{
			if (!Game.IsInMainMode)
			{
				return;
			}

			// Only a Facebook change to LoggedInAndSynced pays out, and only while the flag is
			// unset; other networks and states are ignored.
			if (PlayerProfile.wasFBConnected
				|| socialNetworkType != SocialNetworkType.Facebook
				|| loginResult != SocialNetworkState.LoggedInAndSynced)
			{
				return;
			}

			var bonusBucks = DataTables.instance.balanceData.Social.facebookConnectReward;

			var reward = new CurrencyReward(
				bonusBucks.Of<Logic.Currencies.FitBucks>(), new SpendingInfo("Facebook", "Connection"));

			Rewarder.GiveReward(reward);

			// Set before the save request so the saved profile records that the reward was paid.
			PlayerProfile.wasFBConnected = true;

			SaveRequested.Dispatch(Logic.Core.Saves.SaveType.OnThisFrame);
			Analytics.GameEvent(
				"Connect to Facebook", new GameEventParam("Level", PlayerProfile.level));
		}
	}
}
