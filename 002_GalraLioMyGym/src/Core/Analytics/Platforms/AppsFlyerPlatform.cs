/*
 * Forwards a subset of the controller's events to the AppsFlyer SDK as rich events. The SDK is
 * configured in the constructor, before the manager injects anything, and InitAsync always reports
 * success. The constructor also subscribes to customer id, purchases, progression, plain and
 * multi-parameter game events, and tutorial completion.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class AppsFlyerPlatform : IAnalyticsPlatform
    {
        /// <summary>
        /// One shared empty dictionary, used for events that carry no parameters; nothing in this
        /// class adds to it.
        /// </summary>
        private static readonly Dictionary<string, string> dummyParams = new Dictionary<string, string>();

        private static readonly string k = "YOUR_APPSFLYER_DEV_KEY";
        private static readonly string appId = "YOUR_APP_ID";
        private static readonly string gcmN = "YOUR_GCM_PROJECT_NUMBER";

        public AppsFlyerPlatform(IAnalyticsPlatformController controller)
        {
            Initialize(controller);

            controller.onSetCustomerId += OnSetCustomerId;
            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
            controller.onGameEvent += OnGameEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            return Task.FromResult(true);
        }

        private void OnSetCustomerId(string id)
        {
            AppsFlyer.setCustomerUserID(id);
        }

        /// <summary>
        /// info must be non-null. Revenue is formatted with the invariant culture, so 4.99m is sent
        /// as "4.99" whatever the device locale. Quantity is fixed at one per purchase.
        /// </summary>
        private void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            var trackingParams = new Dictionary<string, string>
            {
                { "af_currency", currency },
                { "af_revenue" , amount.ToString(CultureInfo.InvariantCulture) },
                { "af_quantity" , "1" },
                { "af_content_type" , info.ItemType },
                { "af_content_id" , info.ItemId },
                { "af_receipt_id" , transactionId },
            };

            AppsFlyer.setCurrencyCode(currency);
            AppsFlyer.trackRichEvent("af_purchase", trackingParams);
        }

        /// <summary>
        /// This backend ignores every other plain game event.
        /// </summary>
        private void OnGameEvent(string eventName)
        {
            if (eventName == "RateUS")
            {
                AppsFlyer.trackRichEvent("af_rate", dummyParams);
            }
        }

        private void OnMultiParameterGameEvent(string eventName, GameEventParam[] parameters)
        {
            if (eventName == "Watch VideoAd")
            {
                // When no "Ad Source" entry exists, FirstOrDefault on a struct sequence yields a
                // default GameEventParam. Its null value selects the parameterless branch.
                var sourceParam = parameters.FirstOrDefault(p => p.paramName == "Ad Source").value;
                if(sourceParam != null)
                {
                    AppsFlyer.trackRichEvent("video_ad_watched", new Dictionary<string, string>() {
                        { "placement", sourceParam.ToString() }
                    });
                }
                else
                {
                    AppsFlyer.trackRichEvent("video_ad_watched", dummyParams);
                }
            }
        }

        private void OnProgressionEvent(int level)
        {
            var newLevelParam = new Dictionary<string, string>
            {
                { "af_level", level.ToString() }
            };

            AppsFlyer.trackRichEvent("af_level_achieved", newLevelParam);
            // D2 pads the level to at least two digits: level 7 gives "level_achieved_07", level
            // 12 gives "level_achieved_12", and level 123 gives "level_achieved_123".
            AppsFlyer.trackRichEvent("level_achieved_" + level.ToString("D2"), dummyParams);
        }

        private void OnTutorialFinishEvent()
        {
            var success = new Dictionary<string, string>
            {
                { "af_success", "true"}
            };

            AppsFlyer.trackRichEvent("af_tutorial_completion", success);
        }

        /// <summary>
        /// Runs once per constructed instance, and the same key goes to both setAppsFlyerKey and
        /// init.
        /// </summary>
        private void Initialize(IAnalyticsPlatformController controller)
        {
            AppsFlyer.setAppsFlyerKey(k);
            AppsFlyer.setAppID(appId);
            AppsFlyer.setGCMProjectNumber(gcmN);
            AppsFlyer.init(k, "AppsFlyerTrackerCallbacks");
        }
    }
}
