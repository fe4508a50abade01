/*
 * Loads tutorial sequences from every registered Resources folder in registration order, starting
 * with the general folder, and loads cut scenes from one fixed folder. Nothing is cached, so each
 * call loads the assets again.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ResourcesScenarioProvider : ITutorialsProvider, ICutScenesProvider
    {
        private readonly List<string> tutorialFolders = new List<string>
        {
            "Scenarios/Tutorials/General"
        };

        public List<TutorialSequence> GetTutorialSequences()
        {
            var list = new List<TutorialSequence>();
            foreach (var folder in tutorialFolders)
            {
                list.AddRange(Resources.LoadAll<TutorialSequence>(folder).ToList());
            }
            return list;
        }

        public void RegisterFolderToSearchForTutorials(string folder)
        {
            // Duplicates are not filtered, so a folder registered twice has its sequences loaded
            // twice per call.
            tutorialFolders.Add(folder);
        }

        public List<CutScene> GetCutScenes()
        {
            return Resources.LoadAll<CutScene>("Scenarios/CutScenes").ToList();
        }
    }
}
