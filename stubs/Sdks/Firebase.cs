// Stand-in for Firebase Analytics (Firebase.Analytics), Instance ID (Firebase.InstanceId) and Remote Config
// (Firebase.RemoteConfig): analytics calls are accepted and dropped; there is no instance-ID service, so the
// token request ends cancelled; a remote-config fetch completes with no remote values, so the game's own
// local configuration is what applies.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, long value) { Name = name; Value = value; }
        public Parameter(string name, double value) { Name = name; Value = value; }

        public string Name { get; }
        public object Value { get; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventLevelUp = "level_up";
        public const string EventPresentOffer = "present_offer";
        public const string EventSelectContent = "select_content";
        public const string EventSignUp = "sign_up";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";
        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterContentType = "content_type";
        public const string ParameterCurrency = "currency";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterLevel = "level";
        public const string ParameterSignUpMethod = "method";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        public static void LogEvent(string name) { }
        public static void LogEvent(string name, string parameterName, string parameterValue) { }
        public static void LogEvent(string name, string parameterName, long parameterValue) { }
        public static void LogEvent(string name, string parameterName, double parameterValue) { }
        public static void LogEvent(string name, params Parameter[] parameters) { }
        public static void SetUserId(string userId) { }
        public static void SetUserProperty(string name, string property) { }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { }
    }
}

namespace Firebase.InstanceId
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// The returned task is already cancelled, so awaiting it throws TaskCanceledException. The
        /// real service completes with a token string.
        /// </summary>
        public Task<string> GetTokenAsync() => Task.FromCanceled<string>(new CancellationToken(true));
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public string StringValue { get; }
    }

    public class FirebaseRemoteConfig
    {
        public static FirebaseRemoteConfig DefaultInstance { get; } = new FirebaseRemoteConfig();

        /// <summary>
        /// Stays empty in this stub, so every key lookup misses. In the real library the dictionary
        /// holds the default and fetched values.
        /// </summary>
        public IDictionary<string, ConfigValue> AllValues { get; } = new Dictionary<string, ConfigValue>();

        /// <summary>Completes at once; nothing new was fetched, so nothing is activated (false).</summary>
        public Task<bool> FetchAndActivateAsync() => Task.FromResult(false);
    }
}
