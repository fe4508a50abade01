/*
 * Tutorial step that re-enables manual camera input on the main camera's CameraController,
 * reversing LockCameraStep, and finishes at once.
 */
using CameraController = GalraLio.MyGym.View.CameraHelpers.CameraController;
using Camera = UnityEngine.Camera;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class UnlockCameraStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();

            CameraController cameraController = Camera.main.gameObject.GetComponent<CameraController>();
            cameraController.states.ManualInputForbidden = false;
            Finish();
        }
    }
}
