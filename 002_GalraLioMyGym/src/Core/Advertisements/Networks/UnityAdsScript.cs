/*
 * Adapts Unity Ads to the same advertisement-network interface and adds promo placements; its
 * interstitial members always report nothing available. Init passes GDPR consent as metadata and
 * initializes the SDK unless it is unsupported or already initialized. Rewarded shows share one
 * ShowOptions whose result handler clears showingAd and invokes the stored callback. Availability
 * is announced by polling in UpdateAds, at most once until a show or RequestRewardedVideo re-arms
 * it. Promo shows use their own options and a TaskCompletionSource, so callers can await the
 * result.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.PlatformSpecific;
using UnityEngine;
using UnityEngine.Advertisements;

namespace GalraLio.MyGym.Core.Advertisements.Networks
{
    public class UnityAdsScript : IPromoAdsNetwork, IAdvertisementNetwork
    {
        private Action<ShowResult, int, string, double> callback;
        /// <summary>
        /// True from a successful ShowRewardedVideo until HandleShowResult runs. While it is true,
        /// rewarded videos count as unavailable.
        /// </summary>
        private bool showingAd = false;
        /// <summary>
        /// Ensures UpdateAds raises onRewardedVideoAvailable only once per readiness.
        /// </summary>
        private bool videoAvailableNotified = false;

        private readonly string zoneId;
        private readonly ShowOptions showOptions;

        [Inject] 
        public IUnityAdsIdProvider UnityAdsIdProvider { get; set; }

        public event OnRewardedVideoAvailable onRewardedVideoAvailable;
        public event OnInterstitialAvailable onInterstitialAvailable;
        public event OnRewardedVideoWatched onRewardedVideoWatched;
        public Func<bool> IsInterstitialAllowedProvider { get; set; }

        public UnityAdsScript()
        {
            // Built once, so every rewarded show reports through HandleShowResult.
            showOptions = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
        }

        public void Init(bool canUsePersonalData)
        {
            // The metadata is set before the guard below, so consent is applied on every call,
            // even when initialization is skipped.
            var gdprMetaData = new MetaData("gdpr");
            gdprMetaData.Set("consent", canUsePersonalData ? "true" : "false");
            Advertisement.SetMetaData(gdprMetaData);

            if (!Advertisement.isSupported || Advertisement.isInitialized)
            {
                Debug.Log("Could not initialize ads");
                return;
            }

            Advertisement.Initialize(UnityAdsIdProvider.UnityAdsId);
        }

        public void Reset()
        {
            callback = null;
            videoAvailableNotified = false;
            showingAd = false;
        }

        public bool IsRewardedVideoAvailable(string placement)
        {
            return !showingAd && Advertisement.IsReady(placement);
        }

        public bool ShowRewardedVideo(Action<ShowResult, int, string, double> callback, string placement = null)
        {
            // Cleared first, so a refused show leaves no old callback to be fired by a later
            // result.
            this.callback = null;

            if (IsRewardedVideoAvailable(placement))
            {
                this.callback = callback;
                showingAd = true;
                videoAvailableNotified = false;
                Advertisement.Show(placement, showOptions);
                return true;
            }

            return false;
        }

        public void RequestInterstitial()
        {
        }

        public bool IsInterstitialAvailable(string placement)
        {
            return false;
        }
        public bool ShowInterstitial(string placement)
        {
            return false;
        }

        public void UpdateAds()
        {
            // Requires a subscriber. With none, the flag stays false and the check repeats on the
            // next call.
            if (!videoAvailableNotified && !showingAd && Advertisement.IsReady() &&
                onRewardedVideoAvailable != null)
            {
                onRewardedVideoAvailable();
                videoAvailableNotified = true;
            }
        }

        public void RequestRewardedVideo()
        {
            // Re-arms the availability notification. Unity Ads loads by itself, so no cache call
            // is made.
            videoAvailableNotified = false;
        }

        private void HandleShowResult(ShowResult showResult)
        {
            // Cleared before the callback runs, so a callback may start another show immediately.
            showingAd = false;

            switch (showResult)
            {
                case ShowResult.Finished:
                    // A finished video always grants a fixed 1 FitBucks with an eCPM of 0.
                    callback?.Invoke(ShowResult.Finished, 1, "FitBucks", 0);
                    onRewardedVideoWatched?.Invoke();
                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    callback?.Invoke(ShowResult.Skipped, 0, "", 0);
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    callback?.Invoke(ShowResult.Failed, 0, "", 0);
                    break;
            }
        }

        public void SetupCurLevel(int level)
        {
        }

        public void SetupInAppsCount(int count)
        {
        }

        public Task ShowPromoAsync(string placement)
        {
            // Completed by the promo's own result callback. It is returned as a plain Task, so
            // awaiting it signals completion only.
            var tcs = new TaskCompletionSource<ShowResult>();

            if (IsPromoAvailable(placement))
            {
                var showOptions = new ShowOptions
                {
                    resultCallback = showRes => { tcs.SetResult(showRes); }
                };
                Advertisement.Show(placement, showOptions);
                return tcs.Task;
            }


            // An unavailable placement returns an already completed Failed result.
            return Task.FromResult(ShowResult.Failed);
        }

        public bool IsPromoAvailable(string placement)
        {
            return Advertisement.GetPlacementState(placement) == PlacementState.Ready;
        }
    }
}
