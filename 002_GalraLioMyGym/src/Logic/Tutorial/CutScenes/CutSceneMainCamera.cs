/*
 * Marks this object as the scene's MainCamera while it is enabled and turns off the controller's
 * main camera. Disabling it reverses both steps.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class CutSceneMainCamera : MonoBehaviour
    {
        void OnEnable()
        {
            tag = "MainCamera";
            if (View.CameraHelpers.CameraController.instance != null)
            {
                View.CameraHelpers.CameraController.instance.mainCameraOn = false;
            }
        }

        void OnDisable()
        {
            tag = "Untagged";
            if (View.CameraHelpers.CameraController.instance != null)
            {
                View.CameraHelpers.CameraController.instance.mainCameraOn = true;
            }
        }
    }
}
