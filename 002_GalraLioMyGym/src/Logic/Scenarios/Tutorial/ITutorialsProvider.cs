using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    /// <summary>
    /// Source of the tutorial sequences; modules add their own folders to it at install time.
    /// </summary>
    public interface ITutorialsProvider
    {
        List<TutorialSequence> GetTutorialSequences();

        void RegisterFolderToSearchForTutorials(string folder);
    }
}
