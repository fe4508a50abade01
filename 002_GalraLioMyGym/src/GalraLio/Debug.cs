using System;

namespace GalraLio
{
    /// <summary>
    /// The game's logging entry point. Every code file inside the GalraLio namespaces reaches this
    /// class as Debug, before UnityEngine.Debug; each call goes to the logger installed in
    /// DebugLoggerAccess (the engine log unless startup installs another).
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => DebugLoggerAccess.Logger.Log(message);
        public static void LogFormat(string format, params object[] args) => DebugLoggerAccess.Logger.LogFormat(format, args);
        public static void LogWarning(object message) => DebugLoggerAccess.Logger.LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => DebugLoggerAccess.Logger.LogWarningFormat(format, args);
        public static void LogError(object message) => DebugLoggerAccess.Logger.LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => DebugLoggerAccess.Logger.LogErrorFormat(format, args);
        public static void LogException(Exception exception) => DebugLoggerAccess.Logger.LogException(exception);
    }
}
