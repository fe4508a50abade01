/*
 * Wraps the Appodeal SDK as an advertisement network for rewarded videos and interstitials, and is
 * also the object that receives the SDK's listener callbacks. Init configures caching, starts the
 * SDK once and registers this instance for callbacks. The Show methods store the caller's handler
 * and ask the SDK to display an ad. The SDK callbacks set or clear the shared _isShowing flag
 * under _mutex and record the reward, then switch to the Unity main thread through
 * SendToUnityContext before invoking the stored handler or raising the availability events. In
 * manual mode, RequestRewardedVideo and RequestInterstitial cache ads explicitly; otherwise they
 * do nothing and the SDK's auto-cache setting applies.
 */
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using Appodeal = AppodealAds.Unity.Api.Appodeal;
using IInterstitialAdListener = AppodealAds.Unity.Common.IInterstitialAdListener;
using IPermissionGrantedListener = AppodealAds.Unity.Common.IPermissionGrantedListener;
using IRewardedVideoAdListener = AppodealAds.Unity.Common.IRewardedVideoAdListener;
using ShowResult = UnityEngine.Advertisements.ShowResult;

namespace GalraLio.MyGym.Core.Advertisements.Networks
{
    public class AppodealExtension : IAdvertisementNetwork, IRewardedVideoAdListener, IInterstitialAdListener, IPermissionGrantedListener
    {
        /// <summary>
        /// Set once Init has completed and blocks a second initialization. Before it is set, the
        /// availability checks always use the placement-aware canShow overload.
        /// </summary>
        private bool _init;
        private readonly object _mutex = new object();
        /// <summary>
        /// Set by the shown callbacks and cleared by the closed callbacks. While it is set, no new
        /// show is started and both availability checks go to the placement overload.
        /// </summary>
        private volatile bool _isShowing;
        /// <summary>
        /// This field, _rewardCurrencyName and _hasRewardedVideoReward are filled by
        /// onRewardedVideoFinished and consumed in onRewardedVideoClosed.
        /// </summary>
        private int _rewardAmount;
        private string _rewardCurrencyName;
        private bool _hasRewardedVideoReward;
        /// <summary>
        /// Result handler for the rewarded video now on screen. It is cleared after it fires and
        /// also by Reset.
        /// </summary>
        private System.Action<ShowResult, int, string, double> _callback;
        private readonly bool _manual;
        private readonly bool _autoCaching;
        /// <summary>
        /// Captured when a rewarded video is shown and passed to the handler when that video
        /// closes.
        /// </summary>
        private double _predictedEcpm;

        [Inject]
        public IAppodealKeyProvider KeyProvider { get; set; }
        
        [Inject]
        public ApplicationFocusSignal ApplicationFocusSignal { get; set; }

        public event OnRewardedVideoAvailable onRewardedVideoAvailable;
        public event OnInterstitialAvailable onInterstitialAvailable;
        public event OnRewardedVideoWatched onRewardedVideoWatched;
        public System.Func<bool> IsInterstitialAllowedProvider { get; set; }

        /// <summary>
        /// With the defaults (auto caching on, manual off), the SDK caches ads by itself and the
        /// Request methods never call cache.
        /// </summary>
        public AppodealExtension(bool autoCaching = true, bool manual = false)
        {
            _init = false;
            _manual = manual;
            _autoCaching = autoCaching;
        }

        /// <summary>
        /// async void lets SDK callbacks queue work without waiting for it. The await switches to
        /// the main thread, so the event and callback invocations that follow run there.
        /// </summary>
        private async void SendToUnityContext(System.Action action)
        {
            await AsyncTools.ToMainThread();
            action?.Invoke();
        }
        
        public void Init(bool canUsePersonalData)
        {
            // A second call returns here, so the canUsePersonalData value passed on a later call
            // has no effect.
            if (_init)
            {
                return;
            }
            
            // If the focus signal was not injected, regaining focus is not forwarded to
            // Appodeal.onResume.
            ApplicationFocusSignal?.TryAddListener(FocusHandler);

            if (!_manual)
            {
                // Auto caching is configured only outside manual mode. Manual mode leaves caching
                // to the explicit cache calls in the Request methods.
                Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, _autoCaching);
                Appodeal.setAutoCache(Appodeal.INTERSTITIAL, _autoCaching);
            }

            Appodeal.disableNetwork("tapjoy");
            Appodeal.setSmartBanners(false);

            // Both ad types are initialized together with the consent flag. Registering this
            // object right afterwards routes every load, show and close event to the on* methods
            // below.
            Appodeal.initialize(KeyProvider.AppodealKey, Appodeal.REWARDED_VIDEO|Appodeal.INTERSTITIAL, canUsePersonalData);
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.setInterstitialCallbacks(this);

            // Set before the initial requests, so their availability checks take the initialized
            // path.
            _init = true;

            // With manual off, the requests below do nothing. They only cache when the instance
            // was built with manual and auto caching both true.
            if (_autoCaching)
            {
                RequestRewardedVideo();
                RequestInterstitial();
            }
            
            Debug.Log("APPODEAL: Inited");
        }

        public void Reset()
        {
            // Drops the pending handler and reward flag. A video that closes afterwards reports to
            // no handler, although onRewardedVideoWatched still fires if the video finished.
            Debug.Log("Reset");
            _callback = null;
            _hasRewardedVideoReward = false;
        }

        /// <summary>
        /// Left empty because Appodeal reports availability through onRewardedVideoLoaded and
        /// onInterstitialLoaded.
        /// </summary>
        public void UpdateAds()
        {
        }

        public void RequestRewardedVideo()
        {
            // Caches only in manual mode, and only when nothing can be shown, so an ad that is
            // already ready is not reloaded.
            if (_manual && !IsRewardedVideoAvailable(string.Empty))
            {
                Appodeal.cache(Appodeal.REWARDED_VIDEO);
            }
        }

        public bool ShowRewardedVideo(System.Action<ShowResult, int, string, double> callback, string placement)
        {
            Debug.Log($"Show Rewarded Video: inited: {_init}, isLoaded: {Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)}.");
            
            if (!IsRewardedVideoAvailable(placement) || IsShowing)
            {
                return false;
            }

            _callback = callback;
            // Cleared so that a reward flag left by an earlier video cannot mark this one as
            // rewarded.
            _hasRewardedVideoReward = false;

            // A null or empty placement uses the SDK's default-placement overload.
            if (string.IsNullOrEmpty(placement))
            {
                Appodeal.show(Appodeal.REWARDED_VIDEO);
            }
            else
            {
                Appodeal.show(Appodeal.REWARDED_VIDEO, placement);
            }

            Debug.Log("Showing Rewarded Video...");

            // True means the show was requested, not that it completed. The outcome arrives later
            // through onRewardedVideoClosed and the stored handler.
            return true;
        }

        public bool IsRewardedVideoAvailable(string placement)
        {
            // The placement-free canShow is used only when the SDK is initialized, no ad is
            // showing, a video is loaded and the placement is empty. In every other case the given
            // placement string goes to the placement overload.
            if (!_init || IsShowing || !Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) ||
                !string.IsNullOrEmpty(placement))
            {
                return Appodeal.canShow(Appodeal.REWARDED_VIDEO, placement);
            }

            return Appodeal.canShow(Appodeal.REWARDED_VIDEO);
        }

        public void RequestInterstitial()
        {
            if (_manual && !IsInterstitialAvailable(string.Empty))
            {
                Appodeal.cache(Appodeal.INTERSTITIAL);
            }
        }

        public bool IsInterstitialAvailable(string placement)
        {
            if (!_init || IsShowing || !Appodeal.isLoaded(Appodeal.INTERSTITIAL) ||
                !string.IsNullOrEmpty(placement))
            {
                return Appodeal.canShow(Appodeal.INTERSTITIAL, placement);
            }
            
            return Appodeal.canShow(Appodeal.INTERSTITIAL);
        }

        public bool ShowInterstitial(string placement)
        {
            Debug.Log($"Show Interstitial: inited: {_init}, isLoaded: {Appodeal.isLoaded(Appodeal.INTERSTITIAL)}.");

            // Only a provider that is set and returns false blocks the ad. A null provider allows
            // it.
            if (IsInterstitialAllowedProvider?.Invoke() == false)
            {
                return false;
            }
            
            if (!IsInterstitialAvailable(placement) || IsShowing)
            {
                return false;
            }

            Debug.Log("Showing Interstitial...");

            if (string.IsNullOrEmpty(placement))
            {
                Appodeal.show(Appodeal.INTERSTITIAL);
            }
            else
            {
                Appodeal.show(Appodeal.INTERSTITIAL, placement);
            }

            return true;
        }

        public void SetupCurLevel(int level)
        {
            // The level is attached as SDK extra data under the key "Level".
            Appodeal.setExtraData("Level", level);

            Debug.Log($"SetupCurLevel: Level: {level}");
        }

        public void SetupInAppsCount(int count)
        {
            // Only whether any purchase happened is sent, not the count: 0 gives false and 3 gives
            // true.
            bool wasInApps = count > 0;
            
            Appodeal.setExtraData("WasInApps", wasInApps);
            
            Debug.Log($"SetupInAppsCount: WasInApps: {wasInApps}");
        }

        private bool IsShowing
        {
            get
            {
                lock (_mutex)
                {
                    return _isShowing;
                }
            }
        }

        /// <summary>
        /// Forwards resume to the SDK only when focus returns. Losing focus is ignored.
        /// </summary>
        void FocusHandler(bool hasFocus)
        {
            if (hasFocus)
            {
                Appodeal.onResume();
            }
        }
        
        public void onRewardedVideoLoaded(bool precache)
        {
            Debug.Log("Rewarded Video is loaded.");
            // The precache flag is ignored. Subscribers are notified on the main thread.
            SendToUnityContext(() => { onRewardedVideoAvailable?.Invoke(); });
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("Rewarded Video failed to load.");
        }

        public void onRewardedVideoShown()
        {
            lock (_mutex)
            {
                _isShowing = true;
            }
            
            // Read at show time so that the close handler can report the value with the result.
            _predictedEcpm = Appodeal.getPredictedEcpm(Appodeal.REWARDED_VIDEO);
            Debug.Log("Rewarded Video was shown.");
        }

        public void onRewardedVideoClosed(bool finished)
        {
            Debug.Log($"Rewarded Video is closed. Finished: {finished}");

            lock (_mutex)
            {
                _isShowing = false;
            }

            // The video counts as rewarded if the SDK reported finished, or if
            // onRewardedVideoFinished arrived earlier and set the flag.
            if (_hasRewardedVideoReward || finished)
            {
                // Stays true until the queued main-thread action runs and clears it together with
                // the handler.
                _hasRewardedVideoReward = true;
                SendToUnityContext(() =>
                {
                    // The amount is raised to at least 1: a reward of 0 is reported as 1, and a
                    // reward of 5 stays 5.
                    _callback?.Invoke(ShowResult.Finished, Mathf.Max(_rewardAmount, 1), _rewardCurrencyName,
                        _predictedEcpm);
                    _callback = null;
                    _hasRewardedVideoReward = false;
                    onRewardedVideoWatched?.Invoke();
                });
            }
            else
            {
                // A skipped video reports a zero amount and does not raise onRewardedVideoWatched.
                SendToUnityContext(() =>
                {
                    _callback?.Invoke(ShowResult.Skipped, 0, _rewardCurrencyName, _predictedEcpm);
                    _callback = null;
                    _hasRewardedVideoReward = false;
                });
            }

            // The next video is requested after close. It is only cached when the manual flag is
            // set.
            if (_autoCaching)
            {
                RequestRewardedVideo();
            }
        }

        public void onRewardedVideoExpired()
        {
            Debug.Log("RewardedVideo Expired ");
            // Runs whether or not auto caching is on. It still caches only in manual mode.
            RequestRewardedVideo();
        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            Debug.Log($"Reward: Name: {name}, Amount: {amount}");

            // The cast truncates, so 2.9 becomes 2. The currency name is fixed to "FitBucks",
            // whatever name the SDK passes in.
            _rewardAmount = (int)amount;
            _rewardCurrencyName = "FitBucks";

            // Lets the close handler grant the reward even when its finished argument is false.
            _hasRewardedVideoReward = true;
        }

        public void onInterstitialLoaded(bool isPrecache)
        {
            Debug.Log("Interstitial is loaded.");
            SendToUnityContext(() => { onInterstitialAvailable?.Invoke(); });
        }

        public void onInterstitialFailedToLoad()
        {
            Debug.Log("Interstitial failed to load.");
        }

        /// <summary>
        /// Interstitials only toggle the showing flag. No result handler is involved.
        /// </summary>
        public void onInterstitialShown()
        {
            lock (_mutex)
            {
                _isShowing = true;
            }
            
            Debug.Log("Interstitial was shown.");
        }

        public void onInterstitialClosed()
        {
            Debug.Log("Interstitial is closed.");
            
            lock (_mutex)
            {
                _isShowing = false;
            }

            // The next interstitial is requested after close, with the same manual-mode rule as
            // rewarded videos.
            if (_autoCaching)
            {
                RequestInterstitial();
            }
        }

        public void onInterstitialClicked()
        {
            Debug.Log("Interstitial is clicked.");
        }

        public void onInterstitialExpired()
        {
            Debug.Log("Interstitial Expired.");
            RequestInterstitial();
        }

        /// <summary>
        /// Both permission listener responses are only logged.
        /// </summary>
        public void writeExternalStorageResponse(int result)
        {
            Debug.LogFormat("WriteExternalStorageResponse result: {0}.", result);
        }

        public void accessCoarseLocationResponse(int result)
        {
            Debug.LogFormat("AccessCoarseLocationResponse result: {0}.", result);
        }
    }
}
