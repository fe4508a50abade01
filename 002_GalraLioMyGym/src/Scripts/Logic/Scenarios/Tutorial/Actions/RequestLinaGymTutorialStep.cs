/*
 * Sets LinaGymTutorialNeeded on the injected TutorialSharedState, which other tutorial steps also
 * use, and finishes at once without waiting for anything.
 */
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class RequestLinaGymTutorialStep : TutorialStep
    {
        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            TutorialSharedState.LinaGymTutorialNeeded = true;
            Finish();
        }
    }
}
