/*
 * Fronts one ad network for rewarded videos and interstitials, plus a promo network, and decides
 * when each may be shown based on the player's level and purchase count. Awake records the first
 * instance as the static `instance`. Start creates the networks, injects their dependencies and
 * attaches the watched-video handler. Init then supplies the saved rewarded-video data. From then
 * on Update counts down the view-limit period, and a one-second coroutine, started when the game
 * enters the Game state, polls both networks. The Reloading state clears the data and stops that
 * coroutine until Init is called again.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Advertisements.Networks;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View;
using UnityEngine.Advertisements;
using Time = GalraLio.Time;
using Debug = GalraLio.Debug;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Advertisements
{
	public sealed class Advertisements : strange.extensions.mediation.impl.View
    {
		public string videoAdvertisementsZoneId;
		
	    /// <summary>
	    /// Invoked when a period resets and when a watched video reaches the view limit, so
	    /// listeners can refresh whether rewarded videos are offered.
	    /// </summary>
	    public Action UpdateAdverticementEnabled_Callback;
	    
		[Inject]
		public IInjectionBinder Binder { get; set; }

		[Inject]
		public SwitchGameState SwitchGameState { get; set; }

		[Inject]
		public Analytics.IAnalytics Analytics { get; set; }
		
		[Inject]
		public ITutorialStateProvider TutorialStateProvider { get; set; }
		
		[Inject] 
		public IDateTime DateTime { get; set; }
		
		private IAdvertisementNetwork currentNetwork;
		
		private IPromoAdsNetwork currentPromoNetwork;
		
		#region Constants

		private const float cPeriodSeconds = 3600;
		
		#endregion

		#region Instance

		/// <summary>
		/// Only the first Awake sets this; any later instance leaves it pointing to the first one.
		/// </summary>
		public static Advertisements instance {
			get;
			private set;
		}

		#endregion

		#region Attributes
		
		private AdvertisementsData advertisementData;
		/// <summary>
		/// Any positive count blocks interstitials and switches the rewarded-video limit to the
		/// payer values.
		/// </summary>
		private int inAppsCount;

		private int curLevel;
		#endregion

		public AdvertisementsData data => advertisementData;

		#region Unity API

		protected override void Awake() {
			base.Awake();
			if (instance == null) {
				instance = this;
			}
		}

		protected override void Start()
		{
			base.Start();

			SwitchGameState.AddListener(OnSwitchGameState);

			// Networks are created once; a second Start keeps the existing ones and their
			// cooldown.
			if (currentNetwork == null) {
				currentNetwork = new AppodealExtension(true, false);
				if (currentNetwork != null) {
					Binder.injector.Inject(currentNetwork, false);
					// Interstitials are refused by the network itself while any tutorial is
					// running.
					currentNetwork.IsInterstitialAllowedProvider = () => !TutorialStateProvider.IsAnyTutorialRunning;
					currentNetwork.onRewardedVideoWatched += OnVideoWatched;
				}
				
				// The first interstitial cannot be shown until 120 seconds after Start.
				nextTimeInterstitialShouldBeShown = DateTime.UtcNow + TimeSpan.FromSeconds(120);
			}
			
			if (currentPromoNetwork == null) {
				currentPromoNetwork = new UnityAdsScript();
				Binder.injector.Inject(currentPromoNetwork, false);
			}
		}

		[UsedImplicitly]
		private void Update()
		{
			// Nothing is counted before Init or after DoReset, since both leave the data null.
			if (advertisementData == null) return;
			
			advertisementData.curPeriodTimeLeft -= Time.deltaTime;
			// New data starts with 0 seconds left, so the first frame after Init resets at once,
			// setting the period length and a zero count.
			if (advertisementData.curPeriodTimeLeft <= 0)
			{
				RewardedVideoGlobalsConfig globalsConfig = DataTables.instance.RewardedVideoGlobalsConfig;
				// Levels at or above EndOfPeriodOneLevel use the period-two reset time, otherwise
				// the period-one time.
				advertisementData.curPeriodTimeLeft = curLevel >= globalsConfig.EndOfPeriodOneLevel ? globalsConfig.ResetTimeForPeriodTwo : globalsConfig.ResetTimeForPeriodOne;
				advertisementData.videoWatchedCount = 0;
				UpdateAdverticementEnabled_Callback?.Invoke();
			}
		}
		#endregion

		/// <summary>
		/// Subscriptions go straight to the current network; adding a handler before Start has
		/// created it does nothing, so subscribe after Start.
		/// </summary>
		public event OnRewardedVideoAvailable onRewardedVideoAvailable {
			add {
				if (currentNetwork != null) {
					currentNetwork.onRewardedVideoAvailable += value;
				}
			}
			remove {
				if (currentNetwork != null) {
					currentNetwork.onRewardedVideoAvailable -= value;
				}
			}
		}
		
		public event OnInterstitialAvailable onInterstitialAvailable {
			add {
				if (currentNetwork != null) {
					currentNetwork.onInterstitialAvailable += value;
				}
			}
			remove {
				if (currentNetwork != null) {
					currentNetwork.onInterstitialAvailable -= value;
				}
			}
		}

		/// <summary>
		/// Counts the view, then notifies listeners only if that view used up the limit, so the UI
		/// can hide the offer.
		/// </summary>
		private void OnVideoWatched() 
		{
			if (advertisementData != null)
			{
				advertisementData.videoWatchedCount++;
			}
			
			if (!CanShowRewardedVideo)
			{
				UpdateAdverticementEnabled_Callback?.Invoke();
			}
			Sound.instance?.UnMute();
		}

		public event OnRewardedVideoWatched onRewardedVideoWatched {
			add {
				if (currentNetwork != null) {
					currentNetwork.onRewardedVideoWatched += value;
				}
			}
			
			remove {
				if (currentNetwork != null) {
					currentNetwork.onRewardedVideoWatched -= value;
				}
			}
		}

		/// <summary>
		/// The null check keeps repeated Game states from starting a second polling coroutine.
		/// </summary>
		private void OnSwitchGameState(GameState state)
		{
			if (state == GameState.Reloading) {
				DoReset();
			} else if (state == GameState.Game && advertisementsUpdateJob == null)
			{
				advertisementsUpdateJob = AdvertisementsUpdate();
				StartCoroutine(advertisementsUpdateJob);
			}
		}

		/// <summary>
		/// Clearing the data also makes CanShowRewardedVideo false until the next Init.
		/// </summary>
		private void DoReset()
		{
			advertisementData = null;
			currentNetwork?.Reset();
			currentPromoNetwork?.Reset();
			if (advertisementsUpdateJob != null)
			{
				StopCoroutine(advertisementsUpdateJob);
				advertisementsUpdateJob = null;
			}
		}

		public void Init(AdvertisementsData advertisementData_, bool canUsePersonalData)
		{
			// A null argument gives fresh data whose zero timer triggers an immediate period reset
			// in Update.
			advertisementData = (advertisementData_ ?? new AdvertisementsData());
			currentNetwork?.Init(canUsePersonalData);
			currentPromoNetwork?.Init(canUsePersonalData);
		}

		public void RequestRewardedVideo()
		{
			currentNetwork?.RequestRewardedVideo();
		}

		public bool ShowRewardedVideo(Action<ShowResult, int, string, double> callback, string placement) {
			if (currentNetwork == null) {
				return false;
			}
			
			// The caller's callback runs first, then sound is restored and the watched-ad
			// achievement event is sent, for every show result.
			var result = currentNetwork.ShowRewardedVideo((showResult, i, s, d) => {
				callback(showResult, i, s, d);
				Sound.instance?.UnMute();
				StaticEvent<GalraLio.MyGym.Logic.Achievements.WatchAd.Delegate>.Send();
			}, placement);
			
			if (result) {
				// The sound is muted only when a show actually starts; any show result unmutes it.
				Sound.instance?.Mute();
			}
			return result;
		}

		public bool IsRewardedVideoAvailable(string placement, bool noLimits = false) {
			// noLimits skips only the per-period view limit; the network must still report a video
			// ready.
			if (!noLimits && !CanShowRewardedVideo) {
				return false;
			}
			return currentNetwork?.IsRewardedVideoAvailable(placement) ?? false;
		}

		public void RequestInterstitial() {
			currentNetwork?.RequestInterstitial();
		}

		public bool IsInterstitialAvailable(string placement) {
			return CanShowInterstitial() && currentNetwork != null && currentNetwork.IsInterstitialAvailable(placement);
		}

		public bool ShowInterstitial(string placement) {
			if (!CanShowInterstitial() || currentNetwork == null) {
				return false;
			}
			
			bool result = currentNetwork.ShowInterstitial(placement);
			if (result) {
				// The cooldown starts only after a show succeeded, so a failed show leaves
				// interstitials allowed.
				int cooldownSec = CalculateSecondsBeforeNextInter();
				nextTimeInterstitialShouldBeShown = DateTime.UtcNow + TimeSpan.FromSeconds(cooldownSec);
			}
			
			return result;
		}

		public void SetupCurLevel(int level) {
			curLevel = level;
			currentNetwork?.SetupCurLevel(level);
		}

		public void SetupInAppsCount(int count) {
			inAppsCount = count;
			currentNetwork?.SetupInAppsCount(count);
		}

		public Task ShowPromoAsync(string placement) {
			// Returns null rather than a task when no promo network exists.
			return currentPromoNetwork?.ShowPromoAsync(placement);
		}


		#region Jobs

		private IEnumerator advertisementsUpdateJob;
		
		private DateTime nextTimeInterstitialShouldBeShown;
		
		private IEnumerator AdvertisementsUpdate() {
			// Waits one frame before the first one-second tick; the loop runs until DoReset stops
			// the coroutine.
			yield return null;
			while (true) {
				yield return new WaitForSeconds(1.0f);
				currentNetwork?.UpdateAds();
				currentPromoNetwork?.UpdateAds();
			}
		}
		
		/// <summary>
		/// Picks the cooldown by level band. For example, with StartLevel 3, EndOfPeriodOneLevel 10
		/// and EndOfPeriodTwoLevel 20, level 12 gets CooldownForPeriodTwo and level 25 gets
		/// CooldownForPeriodThree. Level 2 falls through to int.MaxValue seconds, which in effect
		/// blocks further interstitials.
		/// </summary>
		private int CalculateSecondsBeforeNextInter() {
			InterstitialAdsSettings intByClicksSettings = DataTables.instance.InterstitialAdsSettings;
			if (curLevel >= intByClicksSettings.StartLevel && curLevel < intByClicksSettings.EndOfPeriodOneLevel) {
				return intByClicksSettings.CooldownForPeriodOne;
			}
			
			if (curLevel >= intByClicksSettings.EndOfPeriodOneLevel && curLevel < intByClicksSettings.EndOfPeriodTwoLevel) {
				return intByClicksSettings.CooldownForPeriodTwo;
			}

			if (curLevel >= intByClicksSettings.EndOfPeriodTwoLevel) {
				return intByClicksSettings.CooldownForPeriodThree;
			}

			return int.MaxValue;
		}

		private bool CanShowInterstitial() {
			if (inAppsCount > 0) {
				return false;
			}
			
			if (nextTimeInterstitialShouldBeShown > DateTime.UtcNow) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses payer limits when inAppsCount is positive, and period-two limits from
		/// EndOfPeriodOneLevel upward. For example, a non-payer in period one with
		/// ViewsForPeriodOne 5 may watch while the count is 0 to 4 and is refused at 5.
		/// </summary>
		private bool CanShowRewardedVideo {
			get {
				if (advertisementData == null) {
					return false;
				}

				RewardedVideoGlobalsConfig rewardedVideoGlobalsConfig = DataTables.instance.RewardedVideoGlobalsConfig;
				int totalViewsForCurLevel = curLevel >= rewardedVideoGlobalsConfig.EndOfPeriodOneLevel ? 
					rewardedVideoGlobalsConfig.ViewsForPeriodTwo : rewardedVideoGlobalsConfig.ViewsForPeriodOne;
				int totalViewsForPayers = curLevel >= rewardedVideoGlobalsConfig.EndOfPeriodOneLevel ? 
					rewardedVideoGlobalsConfig.ViewsForPeriodTwoPayers : rewardedVideoGlobalsConfig.ViewsForPeriodOnePayers;
				int viewsLimit = inAppsCount > 0 ? totalViewsForPayers : totalViewsForCurLevel;
				return advertisementData.videoWatchedCount < viewsLimit;
			}
		}
		
		#endregion
		
    }
}
