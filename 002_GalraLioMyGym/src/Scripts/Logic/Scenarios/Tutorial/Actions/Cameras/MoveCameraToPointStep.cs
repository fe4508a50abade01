/*
 * Tutorial step that animates the camera to ground point (X, 0, Z), optionally with a new zoom and
 * rotation, and fires FinishEvent when the movement completes.
 */
using GalraLio.MyGym.View.CameraHelpers;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class MoveCameraToPointStep : TutorialStep
    {
        public FsmFloat X;
        public FsmFloat Z;
        public FsmFloat Zoom;
        public FsmFloat Rotation;
        public FsmEvent FinishEvent;

        public override void OnEnter()
        {
            base.OnEnter();

            var movement = new CameraMovement
            {
                Position = new Vector3(X.Value,0,Z.Value),
                OnComplete = val =>
                             {
                                 Fsm.Event(FinishEvent);
                             }
            };

            // IsNone means the FSM variable was left unset; the zoom is then not set on the
            // movement.
            if (!Zoom.IsNone)
            {
                movement.Zoom = Zoom.Value;
            }

            if (!Rotation.IsNone)
            {
                movement.Rotation = Rotation.Value;
            }

            CameraController.instance.Animate(movement);
        }
    }
}
