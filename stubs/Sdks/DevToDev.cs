// Stand-in for the DevToDev analytics SDK (DevToDev): every call is accepted and dropped (custom events are
// logged as received); no push notification ever arrives.
using System;
using System.Collections.Generic;

namespace DevToDev
{
    public enum AccrualType { Earned, Purchased }

    public static class TutorialState
    {
        public const int Start = -1;
        public const int Finish = -2;
    }

    public class CustomEventParams
    {
        private readonly List<string> parameters = new List<string>();
        public void AddParam(string name, string value) => parameters.Add(name + "=" + value);
        public void AddParam(string name, int value) => parameters.Add(name + "=" + value);
        public void AddParam(string name, long value) => parameters.Add(name + "=" + value);
        public void AddParam(string name, double value) => parameters.Add(name + "=" + value);
        public override string ToString() => string.Join(", ", parameters);
    }

    public class PushMessage
    {
        public string ActionType { get; } = string.Empty;
        public string ActionString { get; } = string.Empty;
    }

    public class ActionButton { }

    public static class PushManager
    {
        public static Action<IDictionary<string, string>> PushReceived { get; set; }
        public static Action<PushMessage, ActionButton> PushOpened { get; set; }
        public static Action<string> PushTokenFailed { get; set; }
        public static Action<string> PushTokenReceived { get; set; }
        public static bool PushNotificationsEnabled { get; set; }
    }

    public static class Analytics
    {
        public static string SDKVersion => "stand-in";
        public static string UserId { get; set; }

        public static void Initialize(string appKey, string secretKey) { }
        public static void CurrentLevel(int level) { }
        public static void LevelUp(int level) { }
        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) { }
        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency) { }
        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType) { }
        /// <summary>
        /// Only writes to the Unity console. The real SDK sends the event to its analytics service,
        /// and the other calls in this class, which the real SDK records, do nothing here.
        /// </summary>
        public static void CustomEvent(string eventName) => UnityEngine.Debug.Log($"[DevToDev] event {eventName}");
        public static void CustomEvent(string eventName, CustomEventParams eventParams) => UnityEngine.Debug.Log($"[DevToDev] event {eventName} ({eventParams})");
        public static void Tutorial(int step) { }
    }
}
