/*
 * Shows the presenter's tutorial arrow over the transform of obj, shifted and rotated as given,
 * and finishes at once. The arrow, registered under this Fsm, is hidden on exit.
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
    public class ShowArrowAboveTransformStep : TutorialStep
    {
        public FsmGameObject obj;
        public FsmVector3 screenPositionShift;
        public FsmVector3 rotation;

        public override void OnEnter()
        {
            base.OnEnter();

            // The lambda defers reading obj until the presenter asks for the transform.
            Presenter.ShowArrow(Fsm, () => obj.Value.transform, screenPositionShift.Value, rotation.Value);
            Finish();
        }
        
        public override void OnExit()
        {
            base.OnExit();
            
            Presenter.HideArrow(Fsm);
        }
    }
}
