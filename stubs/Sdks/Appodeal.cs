// Stand-in for the Appodeal ads plugin (AppodealAds.Unity.Api, AppodealAds.Unity.Common): nothing is loaded
// unless a test calls Appodeal.SetTestAd; a shown ad reports its outcome through the registered listeners.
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

        private static bool initialized;
        private static int loaded;
        private static bool watchedToEnd;
        private static double rewardAmount;
        private static string rewardName;
        private static IRewardedVideoAdListener rewardedListener;
        private static IInterstitialAdListener interstitialListener;

        /// <summary>
        /// Test hook: loads one ad of each given type. A rewarded video, when shown, is watched to the end
        /// (paying amount of currency) or closed early, as given.
        /// </summary>
        public static void SetTestAd(int adTypes, bool watchToEnd = true, double amount = 1, string currency = "Coins")
        {
            loaded |= adTypes;
            watchedToEnd = watchToEnd;
            rewardAmount = amount;
            rewardName = currency;
            if (initialized) NotifyLoaded(adTypes);
        }

        /// <summary>Test hook: nothing loaded, not initialised, no listeners.</summary>
        public static void ResetTest()
        {
            initialized = false;
            loaded = 0;
            rewardedListener = null;
            interstitialListener = null;
        }

        private static void NotifyLoaded(int adTypes)
        {
            if ((adTypes & loaded & REWARDED_VIDEO) != 0) rewardedListener?.onRewardedVideoLoaded(false);
            if ((adTypes & loaded & INTERSTITIAL) != 0) interstitialListener?.onInterstitialLoaded(false);
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent) => initialized = true;
        public static void setAutoCache(int adTypes, bool autoCache) { }
        public static void disableNetwork(string network) { }
        public static void setSmartBanners(bool value) { }
        public static void setExtraData(string key, int value) { }
        public static void setExtraData(string key, bool value) { }
        public static void onResume() { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedListener = listener;
            NotifyLoaded(REWARDED_VIDEO);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
            NotifyLoaded(INTERSTITIAL);
        }

        /// <summary>Caching finds no fill: the listeners hear that loading failed unless a test ad is loaded.</summary>
        public static void cache(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) != 0 && (loaded & REWARDED_VIDEO) == 0) rewardedListener?.onRewardedVideoFailedToLoad();
            if ((adTypes & INTERSTITIAL) != 0 && (loaded & INTERSTITIAL) == 0) interstitialListener?.onInterstitialFailedToLoad();
            NotifyLoaded(adTypes);
        }

        public static bool isLoaded(int adTypes) => initialized && (loaded & adTypes) != 0;
        public static bool canShow(int adTypes) => isLoaded(adTypes);
        public static bool canShow(int adTypes, string placement) => isLoaded(adTypes);
        public static double getPredictedEcpm(int adType) => 0;

        public static bool show(int adTypes) => show(adTypes, null);

        /// <summary>Shows and uses up the loaded ad of the type, reporting shown, reward and close to the listener.</summary>
        public static bool show(int adTypes, string placement)
        {
            if ((adTypes & REWARDED_VIDEO) != 0 && isLoaded(REWARDED_VIDEO))
            {
                loaded &= ~REWARDED_VIDEO;
                rewardedListener?.onRewardedVideoShown();
                if (watchedToEnd) rewardedListener?.onRewardedVideoFinished(rewardAmount, rewardName);
                rewardedListener?.onRewardedVideoClosed(watchedToEnd);
                return true;
            }
            if ((adTypes & INTERSTITIAL) != 0 && isLoaded(INTERSTITIAL))
            {
                loaded &= ~INTERSTITIAL;
                interstitialListener?.onInterstitialShown();
                interstitialListener?.onInterstitialClosed();
                return true;
            }
            return false;
        }
    }
}
