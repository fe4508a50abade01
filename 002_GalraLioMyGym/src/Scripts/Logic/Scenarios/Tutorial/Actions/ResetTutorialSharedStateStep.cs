/*
 * Calls Reset on the injected TutorialSharedState, the object other steps write flags such as
 * LinaGymTutorialNeeded into, then finishes immediately.
 */
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ResetTutorialSharedStateStep : TutorialStep
    {
        [Inject]
        public TutorialSharedState TutorialSharedState { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            TutorialSharedState.Reset();

            Finish();
        }
    }
}
