using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    /// <summary>
    /// Touch input read the same way on devices and with a mouse: a held mouse button counts as
    /// one touch when there are no touches.
    /// </summary>
    public static class TouchHelper
    {
        /// <summary>Screen density the touch thresholds were tuned on.</summary>
        private const float ReferenceDpi = 326f;

        public static int GetTouchesCount()
        {
            if (Input.touchCount > 0)
                return Input.touchCount;
            return Input.GetMouseButton(0) ? 1 : 0;
        }

        /// <summary>
        /// Screen density relative to the reference one; 1 when the density is unknown.
        /// </summary>
        public static float GetDpiCoef()
        {
            return Screen.dpi > 0f ? Screen.dpi / ReferenceDpi : 1f;
        }
    }
}
