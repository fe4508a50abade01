// Stand-in for the Appodeal ads plugin (AppodealAds.Unity.Api, AppodealAds.Unity.Common): nothing is ever
// loaded (no fill); caching tells the registered listeners that loading failed.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IPermissionGrantedListener
    {
        void writeExternalStorageResponse(int result);
        void accessCoarseLocationResponse(int result);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        private static IRewardedVideoAdListener rewardedListener;
        private static IInterstitialAdListener interstitialListener;

        public static void initialize(string appKey, int adTypes, bool hasConsent) { }
        public static void setAutoCache(int adTypes, bool autoCache) { }
        public static void disableNetwork(string network) { }
        public static void setSmartBanners(bool value) { }
        public static void setExtraData(string key, int value) { }
        public static void setExtraData(string key, bool value) { }
        public static void onResume() { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => rewardedListener = listener;
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => interstitialListener = listener;

        /// <summary>Caching finds no fill: the listeners hear that loading failed.</summary>
        public static void cache(int adTypes)
        {
            // Failure is reported synchronously from inside cache. The real plugin loads over the
            // network and calls the listener later, with either a loaded or a failed result.
            if ((adTypes & REWARDED_VIDEO) != 0) rewardedListener?.onRewardedVideoFailedToLoad();
            if ((adTypes & INTERSTITIAL) != 0) interstitialListener?.onInterstitialFailedToLoad();
        }

        public static bool isLoaded(int adTypes) => false;
        public static bool canShow(int adTypes) => false;
        public static bool canShow(int adTypes, string placement) => false;
        public static double getPredictedEcpm(int adType) => 0;
        public static bool show(int adTypes) => false;
        public static bool show(int adTypes, string placement) => false;
    }
}
