/*
 * Starts a cut scene by id through the injected director and keeps the state active until that
 * scene raises CutSceneStopped.
 */
using HutongGames.PlayMaker;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class PlayCutSceneStep : TutorialStep
    {
        public FsmString SceneId;

        private CutScene cutScene;

        [Inject]
        public CutScenesDirector CutScenesDirector { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            cutScene = CutScenesDirector.Run(SceneId.Value);
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }

        private void OnCutSceneStopped()
        {
            // The handler removes itself before calling Finish, so the stopped scene holds no
            // reference back to this step.
            cutScene.CutSceneStopped -= OnCutSceneStopped;
            Finish();
        }
    }
}
