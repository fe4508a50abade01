/*
 * Plays cut scenes by id. The full list is fetched once from the injected provider after
 * injection. Each run hands the matching scene to the scenario runner and starts playback.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Logic.Scenarios.CutScenes
{
    public class CutScenesDirector
    {
        private List<CutScene> cutScenes;

        [Inject] public ICutScenesProvider CutScenesProvider { get; set; }
        [Inject] public IScenarioRunner ScenarioRunner { get; set; }

        [PostConstruct]
        public void Init()
        {
            cutScenes = CutScenesProvider.GetCutScenes();
        }

        public CutScene Run(string id)
        {
            // First throws if no cut scene has this id. Init must have run first, or cutScenes is
            // still null.
            var runContext = ScenarioRunner.Run(cutScenes.First(cutScene => cutScene.Id == id));
            runContext.Play();

            return runContext;
        }
    }
}
