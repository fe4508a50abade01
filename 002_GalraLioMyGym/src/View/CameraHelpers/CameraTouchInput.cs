using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    /// <summary>
    /// The player's touch gestures on the game camera (a CameraController on the same object), with
    /// the controller's tuning: one finger drags the view, two fingers pinch to zoom (fingers
    /// together zoom out) and twist to rotate. Pinch and twist start once they pass their
    /// thresholds, in pixels and degrees at the reference screen density.
    /// </summary>
    public class CameraTouchInput : MonoBehaviour
    {
        private CameraController cameraController;

        private void Awake()
        {
            cameraController = GetComponent<CameraController>();
        }

        private void Update()
        {
            if (Input.touchCount == 1)
                Drag(Input.GetTouch(0));
            else if (Input.touchCount >= 2)
                PinchAndTwist(Input.GetTouch(0), Input.GetTouch(1));
        }

        private void Drag(Touch touch)
        {
            if (touch.phase != TouchPhase.Moved)
                return;
            // The ground under the finger stays under it: the view moves by the ground offset
            // between where the finger was and where it is now.
            var screen = new Vector2(Screen.width, Screen.height);
            var from = touch.position - touch.deltaPosition;
            var offset = cameraController.GetWorldOffsetForNormalizedScreenPoint(new Vector2(touch.position.x / screen.x, touch.position.y / screen.y))
                         - cameraController.GetWorldOffsetForNormalizedScreenPoint(new Vector2(from.x / screen.x, from.y / screen.y));
            cameraController.TryUpdatePositionDelta(cameraController.PositionDelta + offset * cameraController.cameraMove.moveMultiplier, InputOrigin.Manual);
        }

        private void PinchAndTwist(Touch first, Touch second)
        {
            Vector2 now = second.position - first.position;
            Vector2 before = (second.position - second.deltaPosition) - (first.position - first.deltaPosition);
            var coef = TouchHelper.GetDpiCoef();

            var pinch = (now.magnitude - before.magnitude) / coef;
            if (Mathf.Abs(pinch) > cameraController.cameraMove.pinchThreshold)
                cameraController.TryUpdateZoom(cameraController.CurrentZoomValue + pinch / Screen.height * cameraController.cameraZoom.zoomMultiplier, InputOrigin.Manual);

            var twist = Mathf.DeltaAngle(Mathf.Atan2(before.y, before.x) * Mathf.Rad2Deg, Mathf.Atan2(now.y, now.x) * Mathf.Rad2Deg);
            if (Mathf.Abs(twist) > cameraController.cameraMove.twistThreshold)
                cameraController.RotateBy(twist * cameraController.cameraRotation.rotationSpeed, InputOrigin.Manual);
        }
    }
}
