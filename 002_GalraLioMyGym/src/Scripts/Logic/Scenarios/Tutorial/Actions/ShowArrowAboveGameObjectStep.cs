/*
 * Shows the presenter's tutorial arrow over an object's IWorldPositionProvider, with a screen
 * shift and rotation. It finishes at once and hides the arrow, registered under this Fsm, on exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowArrowAboveGameObjectStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmVector3 screenPositionShift;
        public FsmVector3 rotation;

        public override void OnEnter()
        {
            base.OnEnter();

            // The target is passed as a lambda, so the provider is looked up from obj each time
            // the presenter calls it, not once here.
            Presenter.ShowArrow(Fsm, () => obj.Value.GetComponent<IWorldPositionProvider>(), screenPositionShift.Value, rotation.Value);
            Finish();
        }
        
        public override void OnExit()
        {
            base.OnExit();
            
            Presenter.HideArrow(Fsm);
        }
    }
}
