/*
 * Ends on entry: OnEnter runs the base step entry and then calls Finish. The state machine moves
 * on without this step acting on any other object.
 */
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class UnblockSavesStep : TutorialStep
    {
        [Inject]
        public Game Game { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            Finish();
        }
    }
}
