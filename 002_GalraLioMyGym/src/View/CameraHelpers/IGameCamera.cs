using System;
using DG.Tweening;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    /// <summary>Where a camera change comes from: the player's input or a scripted move.</summary>
    public enum InputOrigin
    {
        Manual,
        AutoMove,
    }

    /// <summary>The camera moved by a drag: distance so far and whether it passed the threshold.</summary>
    public delegate void OnCameraMoveEvent(float moveDistance, bool overThreshold);

    /// <summary>The zoom changed: the new camera distance.</summary>
    public delegate void OnCameraZoomEvent(float distance);

    /// <summary>
    /// The game camera (CameraController.instance) as the rest of the game drives it.
    /// </summary>
    public interface IGameCamera
    {
        bool enabled { get; set; }
        Camera UiCamera { get; }
        float CurrentZoomValue { get; }
        float RotationAngle { get; }
        bool IsAutoMoving { get; }
        bool mainCameraOn { set; }

        event Action onTransformUnstashComplete;

        Sequence Animate(CameraMovement movement, bool forceInterrupt = false);
        void CenterCameraOn(Vector3 point, Action<bool> onComplete = null, bool ignoreOldCallback = false, bool interruptable = false);
        void LimitCameraZoom(float min, float max);
        void ResetZoomLimits();
        void StashCameraTransformAndMoveTo(Vector3 pos, Vector3 rotEuler, float time, float timeOut);
        void UnstashIfStashed();
        void CameraMoveGuard(bool status);
    }
}
