/*
 * Fans analytics calls out to every reporting backend it finds at run time. InitAsync scans the
 * loaded assemblies for IAnalyticsPlatform types and builds each one through its one-argument
 * constructor, with this manager as controller. It then injects the platform's dependencies and
 * awaits its own setup. Each platform hooks the controller events it cares about from its
 * constructor. After that, every IAnalytics call becomes the matching event, so a backend only
 * receives what it subscribed to. Login success supplies the customer id, and the stored level
 * gates the detailed events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics.Platforms;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Data;
using strange.extensions.injector.api;
using Fabric.Crashlytics;

namespace GalraLio.MyGym.Core.Analytics
{
    /// <summary>
    /// The IAnalytics methods are explicit implementations, so game code must hold this object as
    /// IAnalytics to call them. Platforms see it as IAnalyticsPlatformController and use only its
    /// events and LogEvent.
    /// </summary>
    public sealed class AnalyticsManager : IAnalytics, IAnalyticsPlatformController
    {
        /// <summary>
        /// A platform type must expose a public constructor with exactly this signature to be
        /// picked up; types without one are skipped with a log line.
        /// </summary>
        private static readonly Type[] platformConstructorParameters = new []
        {
            typeof(IAnalyticsPlatformController)
        };

        /// <summary>
        /// Stays null until the first InitAsync, and being non-null is what marks the scan as done.
        /// It holds only platforms whose InitAsync returned true.
        /// </summary>
        private List<IAnalyticsPlatform> platforms;
        /// <summary>
        /// Holds the last value passed to SetCurrentLevel, starting at 0, and only
        /// IsDetailAnalyticsEnable reads it. ProgressionEvent does not update it.
        /// </summary>
        private int level;

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject("Global")]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public Session Session { get; set; }
        [Inject]
        public Game Game { get; set; }

        /// <summary>
        /// Only the first call scans and subscribes to login, so the login handler is attached
        /// once; later calls go straight to the count. Returns true when at least one platform
        /// initialized.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            if (platforms == null)
            {
                platforms = new List<IAnalyticsPlatform>(8);

                var interfaceType = typeof(IAnalyticsPlatform);

                // Interfaces deriving from IAnalyticsPlatform also match this filter, but they
                // have no constructor, so the lookup below skips them. Platforms are built and
                // awaited one after another, in the order the types are enumerated.
                var platformsTypesList = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => p != interfaceType && interfaceType.IsAssignableFrom(p));

                foreach (var type in platformsTypesList)
                {
                    var constructor = type.GetConstructor(platformConstructorParameters);
                    if (constructor != null)
                    {
                        // Passing this lets the platform subscribe to controller events inside its
                        // constructor. Those handlers are therefore attached before injection or
                        // InitAsync run.
                        var instance = constructor.Invoke(new object[] {this});
                        var platform = instance as IAnalyticsPlatform;
                        if (platform != null)
                        {
                            GalraLio.Debug.Log($"Analytics platform {type.Name} instantiated.");
                            // Injection must come after construction and before InitAsync.
                            // [Inject] properties, such as the DevToDev keys provider, are still
                            // null inside the constructor but are needed by InitAsync.
                            Binder.injector.Inject(platform);
                            // A platform whose setup returns false is left out of the list, which
                            // only affects the return value. The handlers its constructor attached
                            // stay subscribed.
                            if (await platform.InitAsync())
                            {
                                platforms.Add(platform);
                            }
                            else
                            {
                                GalraLio.Debug.Log($"Analytics platform {type.Name} failed to initialize, ignoring it.");
                            }
                        }
                    }
                    else
                    {
                        GalraLio.Debug.Log($"Skipping analytics platform {type.Name}: not supported or disabled.");
                    }
                }

                Session.onLoginSuccess += OnLoginSuccess;
            }

            return platforms.Count > 0;
        }

        public void SetCustomerId(string id)
        {
            onSetCustomerId?.Invoke(id);
        }

        void IAnalytics.SetCurrentLevel(int level)
        {
            this.level = level;
            onSetCurrentLevel?.Invoke(level);
        }

        void IAnalytics.SetInAppsCount(int count)
        {
            onSetInAppsCountEvent?.Invoke(count);
        }

        void IAnalytics.BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            LogEvent("Business Event", "fuchsia", $"Currency: {currency}, Amount: {amount}, Money info: {info}, Cart Type: {cartType}.");            

            onBusinessEvent?.Invoke(currency, amount, info, cartType, receiptInApp, transactionId);
        }

        void IAnalytics.ProgressionEvent(int newLevel)
        {
            LogEvent("Progression Event", "cyan", $"Level: {newLevel}");

            onProgressionEvent?.Invoke(newLevel);
        }

        void IAnalytics.GameEvent(string eventName)
        {
            LogEvent("Game Event", "cyan", eventName);

            onGameEvent?.Invoke(eventName);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, double value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            onDoubleParameterGameEvent?.Invoke(eventName, paramName, value);
        }
        
        void IAnalytics.GameEvent(string eventName, string paramName, int value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            onIntParameterGameEvent?.Invoke(eventName, paramName, value);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, long value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            onLongParameterGameEvent?.Invoke(eventName, paramName, value);
        }


        void IAnalytics.GameEvent(string eventName, string paramName, string value)
        {
            LogEvent("Game Event", "cyan", eventName + ": " + paramName + " = " + value);

            onStringParameterGameEvent?.Invoke(eventName, paramName, value);
        }

        /// <summary>
        /// The log text joins each GameEventParam's ToString with "; ". For example, parameters
        /// ("Ad Source", "shop") and ("Count", 3) give "Watch VideoAd: Ad Source = shop; Count =
        /// 3".
        /// </summary>
        void IAnalytics.GameEvent(string eventName, params GameEventParam[] parameters)
        {
            LogEvent("Game Event", "cyan", eventName + ": " + string.Join("; ", parameters));

            onMultiParameterGameEvent?.Invoke(eventName, parameters);
        }

        /// <summary>
        /// Forwards to GameEvent only while IsDetailAnalyticsEnable holds. A null paramName sends
        /// the plain event, and a null value is sent as an empty string. The casts are needed
        /// because the GameEvent overloads are explicit interface members.
        /// </summary>
        void IAnalytics.DetailedGameEvent(string eventName, string paramName, string value)
        {
            if (!IsDetailAnalyticsEnable()) {
                return;
            }

            if (paramName == null)
            {
                ((IAnalytics)this).GameEvent(eventName);
            }
            else
            {
                ((IAnalytics)this).GameEvent(eventName, paramName, value ?? string.Empty);
            }
        }

        void IAnalytics.DetailedGameEvent(string eventName, params GameEventParam[] parameters)
        {
            if (!IsDetailAnalyticsEnable()) {
                return;
            }

            ((IAnalytics)this).GameEvent(eventName, parameters);
        }

        /// <summary>
        /// info must be non-null, because IsValid is read without a check. An info with an empty
        /// ItemType or ItemId silently drops both the log line and the event.
        /// </summary>
        void IAnalytics.SpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            if (info.IsValid)
            {
                LogEvent("Spend Money", "cyan", $"{currency}, {amount}, {info}");            

                onSpendMoneyEvent?.Invoke(currency, amount, info);
            }
        }

        /// <summary>
        /// Unlike SpendMoneyEvent, this method tolerates a null info and drops the event just as it
        /// does for an invalid one.
        /// </summary>
        void IAnalytics.AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp)
        {
            if (info!= null && info.IsValid)
            {
                LogEvent("Add Money", "cyan", $"{currency}, {amount}, {info}");            

                onAddMoneyEvent?.Invoke(currency, amount, info, isInApp);
            }
        }

        void IAnalytics.TutorialStepEvent(int step)
        {
            onTutorialStepEvent?.Invoke(step);

            LogEvent("Tutorial Step", "cyan", $"{step}");
        }

        void IAnalytics.TutorialStartEvent()
        {
            LogEvent("Tutorial Start", "cyan", string.Empty);
            
            onTutorialStartEvent?.Invoke();
        }

        void IAnalytics.TutorialFinishEvent()
        {
            LogEvent("Tutorial Finish", "cyan", string.Empty);
            
            onTutorialFinishEvent?.Invoke();
        }

        public event SetCurrentLevel onSetCurrentLevel;
        public event SetCustomerId onSetCustomerId;
        public event BusinessEvent onBusinessEvent;
        public event ProgressionEvent onProgressionEvent;
        public event GameEvent onGameEvent;
        public event GameEvent<double> onDoubleParameterGameEvent;
        public event GameEvent<int> onIntParameterGameEvent;
        public event GameEvent<long> onLongParameterGameEvent;
        public event GameEvent<string> onStringParameterGameEvent;
        public event MultiParameterGameEvent onMultiParameterGameEvent;
        public event SpendMoneyEvent onSpendMoneyEvent;
        public event AddMoneyEvent onAddMoneyEvent;
        public event TutorialStepEvent onTutorialStepEvent;
        public event TutorialStartEvent onTutorialStartEvent;
        public event TutorialFinishEvent onTutorialFinishEvent;
        public event SetInAppsCount onSetInAppsCountEvent;


        public void LogEvent(string eventType, string color, string text)
        {
        }

        /// <summary>
        /// Detailed events go out only up to a tutorial-balance level, and only in main mode. With
        /// levelForDetailAnalytics set to 5, a stored level of 5 passes and 6 is rejected.
        /// </summary>
        private bool IsDetailAnalyticsEnable() {
            BalanceData.TutorialBalance balance = DataTables.instance.balanceData.Tutorial;
            if (level > balance.levelForDetailAnalytics) {
                return false;
            }

            if (!Game.IsInMainMode) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pushes the profile id to the platforms through onSetCustomerId, and to Crashlytics as
        /// its user identifier.
        /// </summary>
        private void OnLoginSuccess(LoginData loginData)
        {
            SetCustomerId(loginData.profileId);
            Crashlytics.SetUserIdentifier(loginData.profileId);
        }
    }

    /// <summary>
    /// A named value for multi-parameter events. The value is a boxed object, and each platform
    /// converts it according to its runtime type.
    /// </summary>
    public struct GameEventParam
    {
        public string paramName;
        public object value;

        public GameEventParam(string paramName, object value)
        {
            this.paramName = paramName;
            this.value = value;
        }

        public override string ToString()
        {
            return $"{paramName} = {value}";
        }
    }

    /// <summary>
    /// Describes what money was spent on or came from. IsValid needs both ItemType and ItemId to be
    /// non-empty, so ("Skin", "") is invalid. Empty returns a fresh instance with both fields null,
    /// which never validates.
    /// </summary>
    public class SpendingInfo
    {
        public string ItemType { get; private set; }
        public string ItemId { get; private set;  }

        public SpendingInfo(string itemType, string itemId)
        {
            ItemType = itemType;
            ItemId = itemId;
        }

        public static SpendingInfo Empty
        {
            get { return new SpendingInfo(null,null); }
        }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(ItemType) && !string.IsNullOrEmpty(ItemId); }
        }

        public override string ToString()
        {
            return $"{ItemType} : {ItemId}";
        }
    }
}
