namespace GalraLio
{
    /// <summary>
    /// Where GalraLio.Debug sends its messages; InitLoggingCommand installs the logger at startup.
    /// Until then (and when set to null) messages go to a plain UnityLogger.
    /// </summary>
    public static class DebugLoggerAccess
    {
        private static UnityLogger logger;

        public static UnityLogger Logger
        {
            get => logger ?? (logger = new UnityLogger());
            set => logger = value;
        }
    }
}
