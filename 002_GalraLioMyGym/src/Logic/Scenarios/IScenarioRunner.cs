namespace GalraLio.MyGym.Logic.Scenarios
{
    /// <summary>
    /// Runs scenario prefabs (tutorials and cut scenes) as scene objects and stops them by Id.
    /// </summary>
    public interface IScenarioRunner
    {
        bool IsAnyScenarioRunning { get; }

        /// <summary>
        /// Spawns a copy of the prefab and returns it; the copy stays active until stopped.
        /// </summary>
        T Run<T>(T prefab) where T : Scenario;

        /// <summary>
        /// Destroys the first running scenario with this Id; an unknown Id does nothing.
        /// </summary>
        void Stop(string id);
    }
}
