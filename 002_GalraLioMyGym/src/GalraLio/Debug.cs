using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio
{
    /// <summary>
    /// The game's logging entry point. Every code file inside the GalraLio namespaces reaches this
    /// class as Debug, before UnityEngine.Debug; each call hands the message on to the engine log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => UnityEngine.Debug.Log(message);
        public static void Log(object message, Object context) => UnityEngine.Debug.Log(message, context);
        public static void LogFormat(string format, params object[] args) => UnityEngine.Debug.LogFormat(format, args);
        public static void LogWarning(object message) => UnityEngine.Debug.LogWarning(message);
        public static void LogWarning(object message, Object context) => UnityEngine.Debug.LogWarning(message, context);
        public static void LogWarningFormat(string format, params object[] args) => UnityEngine.Debug.LogWarningFormat(format, args);
        public static void LogError(object message) => UnityEngine.Debug.LogError(message);
        public static void LogError(object message, Object context) => UnityEngine.Debug.LogError(message, context);
        public static void LogErrorFormat(string format, params object[] args) => UnityEngine.Debug.LogErrorFormat(format, args);
        public static void LogException(Exception exception) => UnityEngine.Debug.LogException(exception);
    }
}
