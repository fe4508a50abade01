using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Analytics
{
    /// <summary>
    /// Analytics contract; the command profiler reports through the GameEventParam overload of
    /// GameEvent.
    /// </summary>
    public interface IAnalytics
    {
        /// <summary>
        /// The task result tells whether initialisation succeeded.
        /// </summary>
        Task<bool> InitAsync();

        void SetCustomerId(string id);

        void SetCurrentLevel(int level);

        void SetInAppsCount(int count);

        /// <summary>
        /// The amount is decimal, so money values avoid binary floating-point rounding.
        /// </summary>
        void BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId);

        void ProgressionEvent(int newLevel);

        /// <param name="eventName">Event name</param>
        void GameEvent(string eventName);

        /// <param name="eventName">Event name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Value</param>
        void GameEvent(string eventName, string paramName, double value);

        /// <param name="eventName">Event name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Value</param>
        void GameEvent(string eventName, string paramName, int value);

        /// <param name="eventName">Event name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Value</param>
        void GameEvent(string eventName, string paramName, long value);


        /// <param name="eventName">Event name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Value</param>
        void GameEvent(string eventName, string paramName, string value);

        /// <param name="eventName">Event name</param>
        /// <param name="parameters">Массив параметров</param>
        void GameEvent(string eventName, params GameEventParam[] parameters);

        /// <param name="eventName">Event name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Value</param>
        void DetailedGameEvent(string eventName, string paramName = null, string value = null);

        /// <param name="eventName">Event name</param>
        /// <param name="parameters">Массив параметров</param>
        void DetailedGameEvent(string eventName, params GameEventParam[] parameters);

        /// <summary>
        /// Spend and add events take whole int amounts, unlike the decimal amount in BusinessEvent.
        /// </summary>
        void SpendMoneyEvent(string currency, int amount, SpendingInfo info);

        /// <summary>
        /// isInApp stays false unless the caller passes it.
        /// </summary>
        void AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp = false);

        void TutorialStepEvent(int step);

        void TutorialStartEvent();

        void TutorialFinishEvent();
    }
}
