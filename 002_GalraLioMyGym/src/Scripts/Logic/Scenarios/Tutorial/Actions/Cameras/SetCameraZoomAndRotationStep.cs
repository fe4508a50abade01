/*
 * Tutorial step that animates the camera to the zoom and rotation in its FSM variables and
 * finishes when the DOTween sequence completes.
 */
using DG.Tweening;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
    public class SetCameraZoomAndRotationStep : TutorialStep
    {
        public FsmFloat Zoom;
        public FsmFloat Rotation;

        public override void OnEnter()
        {
            base.OnEnter();

            // Both values are passed even when unset, unlike in the move steps.
            Sequence sequence = CameraController.instance.Animate(new CameraMovement
                                                                  {
                                                                      Zoom = Zoom.Value,
                                                                      Rotation = Rotation.Value,
                                                                      Interruptable = true
                                                                  }
                                                                 );

            // A null sequence gives nothing to wait for, so the step finishes now.
            if(sequence == null)
            {
                Finish();
                return;
            }

            sequence.onComplete += Finish;
        }
    }
}
