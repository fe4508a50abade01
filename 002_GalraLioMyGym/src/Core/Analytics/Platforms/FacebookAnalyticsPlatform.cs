/*
 * Reports a few events to the Facebook SDK and records the Facebook user id as a Firebase user
 * property. InitAsync either reuses an already initialized SDK or starts FB.Init and completes its
 * task from the init callback. The constructor attaches handlers for progression, multi-parameter
 * events, tutorial completion and spending. Each handler checks FB.IsInitialized, so events raised
 * before init, or after a failed one, are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;
using Firebase.Analytics;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class FacebookAnalyticsPlatform : IAnalyticsPlatform
    {
        /// <summary>
        /// Kept so purchase logging can call the controller's LogEvent.
        /// </summary>
        private IAnalyticsPlatformController controller;

        public FacebookAnalyticsPlatform(IAnalyticsPlatformController controller)
        {
            this.controller = controller;

            controller.onProgressionEvent += OnProgressionEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
            controller.onSpendMoneyEvent += OnSpendMoneyEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            // When the SDK is already up, ActivateApp is not called again. The fb_user_id property
            // is set to null if there is no current access token.
            if (FB.IsInitialized)
            {
                FirebaseAnalytics.SetUserProperty("fb_user_id", AccessToken.CurrentAccessToken?.UserId);
                return Task.FromResult(true);
            }

            // The task stays pending until FB.Init calls back, so the manager's InitAsync waits on
            // it.
            var tcs = new TaskCompletionSource<bool>();
            FB.Init(() =>
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                    FirebaseAnalytics.SetUserProperty("fb_user_id", AccessToken.CurrentAccessToken?.UserId);
                    tcs.SetResult(true);
                }
                else
                {
                    GalraLio.Debug.LogWarning("FacebookAnalyticsPlatform: Failed to initialize Facebook.");
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }

        private void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            if (FB.IsInitialized)
            {
                // amount is narrowed to float. ItemType becomes the parameter key and ItemId its
                // value.
                var valueToSum = (float) amount;

                controller.LogEvent("Facebook LogPurchase", "fuchsia", $"currency: {currency}, amount: {valueToSum}, money info: {info}");

                FB.LogPurchase(valueToSum, currency, new Dictionary<string, object>
                {
                    {info.ItemType, info.ItemId}
                });
            }
        }

        private static void OnProgressionEvent(int newLevel)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("fb_mobile_level_achieved", null, new Dictionary<string, object>
                {
                    {"fb_level", newLevel}
                });
            }
        }

        private static void OnMultiParameterGameEvent(string eventName, params GameEventParam[] parameters)
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            switch (eventName)
            {
                // Without an "Achievement id" parameter, no case matches and nothing is logged.
                case "Achievement Completed" when parameters.Any(p => p.paramName == "Achievement id"):
                {
                    FB.LogAppEvent("fb_mobile_achievement_unlocked", null, new Dictionary<string, object>
                    {
                        {"fb_description", parameters.FirstOrDefault(p => p.paramName == "Achievement id").value}
                    });
                    break;
                }
                case "Watch VideoAd":
                {
                    var adSource = parameters.FirstOrDefault(p => p.paramName == "Ad Source").value?.ToString() ?? "<empty>";

                    // The eCpm value must be boxed as a double; a missing parameter or another
                    // boxed type, such as int, makes the cast throw. Dividing by 1000 means an
                    // eCpm of 2.5 logs a value of 0.0025 USD.
                    var e_CPM = (double) parameters.FirstOrDefault(param => param.paramName.Equals("eCpm")).value / 1000;

                    FB.LogAppEvent("Ad Watch", (float) e_CPM,
                        new Dictionary<string, object> {
                            {"placement", adSource},
                            {"fb_currency", "USD"}
                        });
                    break;
                }

            }
        }

        private static void OnTutorialFinishEvent()
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("fb_mobile_tutorial_completion");
            }
        }

        private static void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            if (FB.IsInitialized)
            {
                // Only FitBucks spends are reported, with the amount sent as the event's value to
                // sum. Every other currency is ignored.
                switch (currency)
                {
                    case "FitBucks":
                        FB.LogAppEvent("fb_mobile_spent_credits", amount);
                        break;
                }
            }
        }
    }
}
