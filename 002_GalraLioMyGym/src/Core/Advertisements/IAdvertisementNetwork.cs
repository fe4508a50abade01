/*
 * Declares the contract an advertising backend fulfils. A caller runs Init, then requests, queries
 * and shows rewarded videos and interstitials by placement, and learns of availability and
 * completed views through the three events. A promo-capable backend extends the contract, and a
 * separate interface reports whether any tutorial is running.
 */
using System;
using System.Threading.Tasks;
using UnityEngine.Advertisements;

namespace GalraLio.MyGym.Core.Advertisements {
    public delegate void OnRewardedVideoAvailable();
    public delegate void OnInterstitialAvailable();

    public delegate void OnRewardedVideoWatched();

    public interface IAdvertisementNetwork {
        event OnRewardedVideoAvailable onRewardedVideoAvailable;
        event OnInterstitialAvailable onInterstitialAvailable;

        event OnRewardedVideoWatched onRewardedVideoWatched;
        void Init(bool canUsePersonalData);

        void Reset();

        void UpdateAds();
        void RequestRewardedVideo();
        /// <summary>
        /// Нету гарантии что видео будет доступно асинхронно при показе (даже если он был доступен при вызове метода)
        /// </summary>
        bool IsRewardedVideoAvailable(string placement);
        /// <summary>
        /// The bool result and the callback are separate channels; the callback receives Unity's
        /// ShowResult plus three values whose meaning the implementation defines.
        /// </summary>
        bool ShowRewardedVideo(Action<ShowResult, int, string, double> callback, string placement);
        void RequestInterstitial();
        bool IsInterstitialAvailable(string placement);
        bool ShowInterstitial(string placement);
        Func<bool> IsInterstitialAllowedProvider { get; set; }
        void SetupCurLevel(int level);
        void SetupInAppsCount(int count);
    }
    
    public interface ITutorialStateProvider
    {
        bool IsAnyTutorialRunning { get; }
    }

    public interface IPromoAdsNetwork : IAdvertisementNetwork {
        Task ShowPromoAsync(string placement);

        bool IsPromoAvailable(string placement);
    }
}
