/*
 * Resumes a cut scene already present in the scene, picked by id, and keeps the state active until
 * that scene reports it has stopped.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ContinueCutSceneStep : TutorialStep
    {
        public FsmString SceneId;
        
        private CutScene cutScene;
        
        public override void OnEnter()
        {
            base.OnEnter();

            // First throws if no CutScene in the scene has this id.
            cutScene = Object.FindObjectsOfType<CutScene>().First(scene => scene.Id == SceneId.Value);
            cutScene.ContinueScene();
            cutScene.CutSceneStopped += OnCutSceneStopped;
        }

        private void OnCutSceneStopped()
        {
            // The handler unsubscribes itself before finishing, so the scene keeps no link back to
            // this step.
            cutScene.CutSceneStopped -= OnCutSceneStopped;
            Finish();
        }
    }
}
