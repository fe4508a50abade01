/*
 * Plays an animated cut scene that takes over the game camera. Play hides the game camera's layers
 * by zeroing its culling mask, turns off the UI camera and restarts the Animator.
 * SwitchToGameCamera brings the saved mask and the UI camera back. PauseScene, ContinueScene and
 * SceneEnd freeze, resume or stop the Animator. Play must run before SwitchToGameCamera, because
 * the mask it restores is only saved by Play.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class CutScene : Scenario
    {
        /// <summary>
        /// Starts with an empty handler, so Invoke works even when no one has subscribed.
        /// </summary>
        public event Action CutSceneStopped = () => { };
        public const string NewTrainer = "NewTrainer";

        [SerializeField][EditorAssigned]
        public string id;

        [SerializeField][EditorAssigned]
        protected bool SwitchCameraOnStart = true;

        protected virtual string CameraTransitionName
        {
            get { return "Camera"; }
        }

        protected virtual bool SetTransformOnEnd
        {
            get { return false; }
        }

        private Animator animator;
        private Transform cameraTransitionTransform;
        private int savedCameraCullingMask;
        private CameraController camera;

        public override string Id
        {
            get { return id; }
        }

        private bool guiCameraOn
        {
            set { GUIRoot.instance.UICamera.enabled = value; }
        }

        [UsedImplicitly]
        protected override void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
            camera = CameraController.instance as CameraController;
        }

        public void Play()
        {
            // When this is false, Play does nothing: no mask is saved, the object is not activated
            // and the Animator is not enabled.
            if (!SwitchCameraOnStart)
            {
                return;
            }

            savedCameraCullingMask = camera.CameraCullingMask;
            camera.CameraCullingMask = 0;
            // Looks for a child with this name. The result is null when there is no such child,
            // and SwitchToGameCamera checks for that.
            cameraTransitionTransform = transform.Find(CameraTransitionName);
            guiCameraOn = false;
            gameObject.SetActive(true);
            animator.enabled = true;

            // Rebind resets the Animator, so a replayed scene starts from its first frame.
            animator.Rebind();
        }

        [UsedImplicitly]
        public void SwitchToGameCamera()
        {
            camera.CameraCullingMask = savedCameraCullingMask;
            // The camera is moved to the transition child only when a subclass turns
            // SetTransformOnEnd on.
            if (cameraTransitionTransform != null && SetTransformOnEnd)
            {
                camera.SetCameraTransform(cameraTransitionTransform, true);
            }
            guiCameraOn = true;
        }

        [UsedImplicitly]
        public void PauseScene()
        {
            // A speed of zero freezes the animation in place. ContinueScene sets it back to 1.
            animator.speed = 0;
            CutSceneStopped.Invoke();
        }

        public void ContinueScene()
        {
            animator.speed = 1;
        }

        [UsedImplicitly]
        public void SceneEnd()
        {
            animator.enabled = false;
            CutSceneStopped.Invoke();
            Finish();
        }
    }
}
