/*
 * Tutorial step that forbids manual camera input on the main camera's CameraController and
 * finishes at once; expects Camera.main to carry that component.
 */
using Camera = UnityEngine.Camera;
using CameraController = GalraLio.MyGym.View.CameraHelpers.CameraController;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class LockCameraStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();

            CameraController cameraController = Camera.main.gameObject.GetComponent<CameraController>();

            Debug.Log("Locking camera!");
            cameraController.states.ManualInputForbidden = true;

            Finish();
        }
    }
}
