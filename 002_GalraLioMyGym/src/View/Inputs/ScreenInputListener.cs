using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Inputs
{
    /// <summary>
    /// Scene object that turns the first touch (or the left mouse button) into UserTouchedScreen
    /// when it goes down and UserTappedOnScreen when it is released soon and close to where it went
    /// down.
    /// </summary>
    public class ScreenInputListener : strange.extensions.mediation.impl.View
    {
        [Inject] public UserTouchedScreen UserTouchedScreen { get; set; }
        [Inject] public UserTappedOnScreen UserTappedOnScreen { get; set; }

        public float maxTapSeconds = 0.3f;
        public float maxTapMoveCm = 0.5f;

        private const float InchToCm = 2.54f;
        private bool pressed;
        private float pressTime;
        private Vector2 pressPosition;

        private void Update()
        {
            var down = TouchHelper.GetTouchesCount() > 0;
            var position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2) Input.mousePosition;
            if (down && !pressed)
            {
                pressed = true;
                pressTime = UnityEngine.Time.unscaledTime;
                pressPosition = position;
                UserTouchedScreen?.Dispatch(new Gesture { startPosition = position, position = position });
            }
            else if (!down && pressed)
            {
                pressed = false;
                var dpi = Screen.dpi > 0 ? Screen.dpi : 160f;
                var maxMove = maxTapMoveCm * dpi / InchToCm;
                if (UnityEngine.Time.unscaledTime - pressTime <= maxTapSeconds && (position - pressPosition).magnitude <= maxMove)
                    UserTappedOnScreen?.Dispatch(new Gesture { startPosition = pressPosition, position = position });
            }
        }
    }
}
