/*
 * Switches the global view from the camera's zoom distance. It subscribes to the sibling
 * CameraController's zoom event and, in main mode, dispatches SwitchGlobalViewSignal when the
 * distance crosses distanceToEnableGlobalView. GlobalViewData keeps the current state, so the
 * signal fires once per crossing rather than every frame.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class GlobalViewSwitcher : strange.extensions.mediation.impl.View
    {
        private CameraController cameraController;
        [Inject] public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }
        [Inject] public GlobalViewData GlobalViewData { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }

        [EditorAssigned, SerializeField]
        protected float distanceToEnableGlobalView;

        protected override void Start()
        {
            base.Start();
            cameraController = GetComponent<CameraController>();
            cameraController.onCameraZoomEvent += OnOnCameraZoomEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // If Start never fetched a controller, the unsubscribe is skipped.
            if (cameraController == null)
            {
                return;
            }
            cameraController.onCameraZoomEvent -= OnOnCameraZoomEvent;
        }

        private void OnOnCameraZoomEvent(float distToFloor)
        {
            if (!Game.IsInMainMode)
            {
                return;
            }
            // At or above the threshold the view switches on, and below it the view switches off.
            // For example, with a threshold of 12, a distance of 12 enables it and 11.9 disables
            // it.
            if (distToFloor >= distanceToEnableGlobalView && !GlobalViewData.IsGlobalViewEnabled)
            {
                GlobalViewData.IsGlobalViewEnabled = true;
                SwitchGlobalViewSignal.Dispatch(true);
            }
            if (distToFloor < distanceToEnableGlobalView && GlobalViewData.IsGlobalViewEnabled)
            {
                GlobalViewData.IsGlobalViewEnabled = false;
                SwitchGlobalViewSignal.Dispatch(false);
            }
        }
    }
}
