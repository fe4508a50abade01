/*
 * Tutorial step that animates the camera to a target GameObject, using its world position provider
 * when present, and fires FinishEvent on completion.
 */
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class MoveCameraToTransformStep : TutorialStep
    {
        public FsmEvent FinishEvent;
        public FsmFloat Zoom;
        public FsmFloat Rotation;
        public FsmGameObject goal;

        public override void OnEnter()
        {
            base.OnEnter();

            // GetComponent returns null when no provider exists, so ?? falls back to the transform
            // position.
            Vector3 pos = goal.Value.GetComponent<IWorldPositionProvider>()?.GetWorldPosition() ?? goal.Value.transform.position;
            // Height is flattened to 0 so the target is a ground point, as in the point step.
            pos = new Vector3(pos.x, 0, pos.z);
            var movement = new CameraMovement
            {
                Position = pos,
                OnComplete = val =>
                             {
                                 Fsm.Event(FinishEvent);
                             }
            };

            if (!Zoom.IsNone)
            {
                movement.Zoom = Zoom.Value;
            }

            if (!Rotation.IsNone)
            {
                movement.Rotation = Rotation.Value;
            }

            movement.IgnoreOldCallback = true;
            CameraController.instance.Animate(movement, true);
        }
    }
}
