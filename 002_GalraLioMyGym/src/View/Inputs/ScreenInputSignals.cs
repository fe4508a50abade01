using HedgehogTeam.EasyTouch;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.View.Inputs
{
    /// <summary>A finger (or the mouse button) went down on the screen.</summary>
    public class UserTouchedScreen : Signal<Gesture>
    {
    }

    /// <summary>A short touch that ended near where it started: a tap.</summary>
    public class UserTappedOnScreen : Signal<Gesture>
    {
    }
}
