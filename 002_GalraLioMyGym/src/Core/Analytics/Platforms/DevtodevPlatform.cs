/*
 * Maps the controller's analytics events onto DevToDev SDK calls, covering every event except the
 * in-app count. Handlers are attached in the constructor, but the SDK starts only in InitAsync,
 * because it needs keys from the injected KeysProvider. The manager sets that provider between
 * construction and InitAsync. Initialization also wires push notification callbacks, which only
 * log. Virtual currency is reported through InAppPurchase with a currency name suffixed "_Sink" or
 * "_Source", which keeps spends and gains of the same currency apart.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevToDev;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.PlatformSpecific;
using UnityEngine;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    using Analytics = DevToDev.Analytics;

    public sealed class DevtodevPlatform : IAnalyticsPlatform
    {
        /// <summary>
        /// Guards Initialize so the SDK is set up once. Its value after Initialize is what
        /// InitAsync reports.
        /// </summary>
        private bool initialized = false;

        [Inject]
        public IDevToDevKeysProvider KeysProvider { get; set; }

        public DevtodevPlatform(IAnalyticsPlatformController controller)
        {
            controller.onSetCustomerId += OnSetCustomerId;
            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
            controller.onGameEvent += OnGameEvent;
            controller.onDoubleParameterGameEvent += OnDoubleParameterGameEvent;
            controller.onIntParameterGameEvent += OnIntParameterGameEvent;
            controller.onLongParameterGameEvent += OnLongParameterGameEvent;
            controller.onStringParameterGameEvent += OnStringParameterGameEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onSpendMoneyEvent += OnSpendMoneyEvent;
            controller.onAddMoneyEvent += OnAddMoneyEvent;
            controller.onTutorialStepEvent += OnTutorialStepEvent;
            controller.onTutorialStartEvent += OnTutorialStartEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
            controller.onSetCurrentLevel += OnSetCurrentLevel;
        }

        private void OnSetCurrentLevel(int level)
        {
            Analytics.CurrentLevel(level);
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. A second call does no setup
        /// and returns true.
        /// </summary>
        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            Initialize();
            return Task.FromResult(initialized);
        }

        private void OnSetCustomerId(string id)
        {
            Analytics.UserId = id;
        }

        /// <summary>
        /// The decimal amount is narrowed to float for the SDK, so amounts with many significant
        /// digits get rounded. info must be non-null.
        /// </summary>
        private void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            Analytics.RealPayment(transactionId, (float) amount, info.ItemId, currency);
        }

        /// <summary>
        /// Level-ups are reported twice: once as the SDK's built-in level event, and once as a
        /// custom "LevelUp" event with a NewLevel parameter.
        /// </summary>
        private void OnProgressionEvent(int level)
        {
            Analytics.LevelUp(level);

            var levelParams = new CustomEventParams();
            levelParams.AddParam("NewLevel", level);
            Analytics.CustomEvent("LevelUp", levelParams);
        }

        private void OnGameEvent(string eventName)
        {
            Analytics.CustomEvent(eventName);
        }

        private void OnDoubleParameterGameEvent(string eventName, string paramName, double value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        private void OnIntParameterGameEvent(string eventName, string paramName, int value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        private void OnLongParameterGameEvent(string eventName, string paramName, long value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        private void OnStringParameterGameEvent(string eventName, string paramName, string value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        /// <summary>
        /// Each boxed value goes to the AddParam overload for its runtime type. Floats widen to
        /// double, integer types of 32 bits or fewer become Int32, and 64-bit ones become Int64. A
        /// uint above int.MaxValue, or a ulong above long.MaxValue, makes the Convert call throw
        /// OverflowException.
        /// </summary>
        private void OnMultiParameterGameEvent(string eventName, params GameEventParam[] parameters)
        {
            var eventParams = new CustomEventParams();
            foreach (var p in parameters)
            {
                if (p.value is float || p.value is double)
                {
                    eventParams.AddParam(p.paramName, Convert.ToDouble(p.value));
                }
                else if (
                    p.value is int || p.value is uint ||
                    p.value is sbyte || p.value is byte ||
                    p.value is short || p.value is ushort)
                {
                    eventParams.AddParam(p.paramName, Convert.ToInt32(p.value));
                }
                else if (p.value is long || p.value is ulong)
                {
                    eventParams.AddParam(p.paramName, Convert.ToInt64(p.value));
                }
                else
                {
                    // Any other type, including decimal and bool, is sent as its string form; a
                    // null value (e.g. a lootbox without a source) as null.
                    eventParams.AddParam(p.paramName, p.value?.ToString());
                }
            }
            Analytics.CustomEvent(eventName, eventParams);
        }

        /// <summary>
        /// Spending is logged as one unit of the item, priced at amount, in a currency named
        /// currency plus "_Sink". For example, spending 50 "FitBucks" is sent with currency
        /// "FitBucks_Sink". info must be non-null.
        /// </summary>
        private void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            Analytics.InAppPurchase(info.ItemId, info.ItemType, 1, amount, currency + "_Sink");
        }

        /// <summary>
        /// Gains are recorded twice. The first is a currency accrual, Purchased when isInApp and
        /// Earned otherwise. The second is an InAppPurchase whose currency is the "_Source" name,
        /// such as "FitBucks_Source". info must be non-null.
        /// </summary>
        private void OnAddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp)
        {
            var source = currency + "_Source";
            Analytics.CurrencyAccrual(amount, source, isInApp ? AccrualType.Purchased : AccrualType.Earned);
            Analytics.InAppPurchase(info.ItemId, info.ItemType, 1, amount, source);
        }

        private void OnTutorialStepEvent(int step)
        {
            Analytics.Tutorial(step);
        }

        private void OnTutorialStartEvent()
        {
            Analytics.Tutorial(TutorialState.Start);
        }

        private void OnTutorialFinishEvent()
        {
            Analytics.Tutorial(TutorialState.Finish);
        }

        private void Initialize()
        {
            if (initialized) return;
            
            GalraLio.Debug.LogFormat($"[DevToDev] Initializing DevToDev {Analytics.SDKVersion} ...");

            // The push callbacks and the enable flag are set before Analytics.Initialize runs.
            PushManager.PushReceived = OnPushReceived;
            PushManager.PushOpened = OnPushOpened;
            PushManager.PushTokenFailed = OnPushTokenFailed;
            PushManager.PushTokenReceived = OnPushTokenReceived;
            PushManager.PushNotificationsEnabled = true;

            Analytics.Initialize(KeysProvider.DevToDevKey, KeysProvider.DevToDevSecret);
            // initialized becomes true only after Analytics.Initialize returns without throwing.
            initialized = true;

            GalraLio.Debug.Log("[DevToDev] DevToDev initialized.");
        }

        private void OnPushTokenReceived(string pushToken)
        {
            GalraLio.Debug.Log("[DevToDev] Push token received...");
        }

        private void OnPushTokenFailed(string error)
        {
            GalraLio.Debug.LogError($"[DevToDev] Push toke failed: '{error}'.");
        }

        private void OnPushOpened(PushMessage pushMessage, ActionButton actionButton)
        {
            GalraLio.Debug.Log($"[DevToDev] Push opened. Action type: {pushMessage.ActionType}', Action string: '{pushMessage.ActionString}'.");
        }

        private void OnPushReceived(IDictionary<string, string> pushAdditionalData)
        {
            GalraLio.Debug.Log("[DevToDev] Push received.");
        }
    }
}
