namespace GalraLio
{
    /// <summary>
    /// The game's time source. Code inside the GalraLio namespaces reaches this class as Time,
    /// before UnityEngine.Time; the values are the engine's frame and wall-clock times.
    /// </summary>
    public static class Time
    {
        /// <summary>Scaled seconds of the last frame.</summary>
        public static float deltaTime => UnityEngine.Time.deltaTime;

        /// <summary>Scaled seconds since the game started.</summary>
        public static float time => UnityEngine.Time.time;

        /// <summary>Real seconds since startup; keeps counting while paused.</summary>
        public static float realtimeSinceStartup => UnityEngine.Time.realtimeSinceStartup;
    }
}
