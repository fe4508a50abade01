/*
 * Wraps each UnityEngine.Debug call in a virtual method that forwards its arguments unchanged. A
 * subclass can then redirect or add output for each severity. The format variants leave formatting
 * to Unity.
 */
using System;

namespace GalraLio
{
    /// <summary>
    /// The game's logger writing to the engine log; subclasses may send the lines elsewhere too.
    /// </summary>
    public class UnityLogger
    {
        public virtual void Log(object message) => UnityEngine.Debug.Log(message);
        public virtual void LogFormat(string format, params object[] args) => UnityEngine.Debug.LogFormat(format, args);
        public virtual void LogWarning(object message) => UnityEngine.Debug.LogWarning(message);
        public virtual void LogWarningFormat(string format, params object[] args) => UnityEngine.Debug.LogWarningFormat(format, args);
        public virtual void LogError(object message) => UnityEngine.Debug.LogError(message);
        public virtual void LogErrorFormat(string format, params object[] args) => UnityEngine.Debug.LogErrorFormat(format, args);
        public virtual void LogException(Exception exception) => UnityEngine.Debug.LogException(exception);
    }
}
