namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public delegate void SetCurrentLevel(int level);
    public delegate void SetCustomerId(string id);
    public delegate void SetInAppsCount(int count);
    public delegate void BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId);
    public delegate void ProgressionEvent(int newLevel);
    public delegate void GameEvent(string eventName);
    public delegate void GameEvent<T>(string eventName, string paramName, T value);
    public delegate void MultiParameterGameEvent(string eventName, GameEventParam[] parameters);
    public delegate void SpendMoneyEvent(string currency, int amount, SpendingInfo info);
    public delegate void AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp);
    public delegate void TutorialStepEvent(int step);
    public delegate void TutorialStartEvent();
    public delegate void TutorialFinishEvent();

    /// <summary>
    /// The analytics calls as events: every platform subscribes to those it sends, and each
    /// IAnalytics call raises one of them for all platforms at once.
    /// </summary>
    public interface IAnalyticsPlatformController
    {
        event SetCurrentLevel onSetCurrentLevel;
        event SetCustomerId onSetCustomerId;
        event BusinessEvent onBusinessEvent;
        event ProgressionEvent onProgressionEvent;
        event GameEvent onGameEvent;
        event GameEvent<double> onDoubleParameterGameEvent;
        event GameEvent<int> onIntParameterGameEvent;
        event GameEvent<long> onLongParameterGameEvent;
        event GameEvent<string> onStringParameterGameEvent;
        event MultiParameterGameEvent onMultiParameterGameEvent;
        event SpendMoneyEvent onSpendMoneyEvent;
        event AddMoneyEvent onAddMoneyEvent;
        event TutorialStepEvent onTutorialStepEvent;
        event TutorialStartEvent onTutorialStartEvent;
        event TutorialFinishEvent onTutorialFinishEvent;
        event SetInAppsCount onSetInAppsCountEvent;

        /// <summary>
        /// Writes an analytics event to the game's own log (type, colour tag, text).
        /// </summary>
        void LogEvent(string eventType, string color, string text);
    }
}
