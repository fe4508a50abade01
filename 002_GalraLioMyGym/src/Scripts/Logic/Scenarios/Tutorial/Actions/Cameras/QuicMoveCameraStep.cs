/*
 * Tutorial step that instantly moves the camera controller's object to (X, Z), keeping its height,
 * then finishes.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class QuicMoveCameraStep : TutorialStep
    {
        public FsmFloat X;
        public FsmFloat Z;

        public override void OnEnter()
        {
            base.OnEnter();

            // Requires the controller instance to be a MonoBehaviour; otherwise the cast yields
            // null.
            GameObject cameraObj = (CameraController.instance as MonoBehaviour).gameObject;
            cameraObj.transform.position = new Vector3(X.Value, cameraObj.transform.position.y,Z.Value);

            Finish();
        }
    }
}
