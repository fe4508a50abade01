/*
 * Two cut scene variants that turn on SetTransformOnEnd, so the game camera ends at the named
 * child. The car scene uses "Cam3", and the intro scene uses "Camera".
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.CutScenes
{
    public class CarCutScene : CutScene
    {
        protected override string CameraTransitionName
        {
            get { return "Cam3"; }
        }

        protected override bool SetTransformOnEnd
        {
            get { return true; }
        }
    }


    public class IntroCutScene : CutScene
    {
        protected override string CameraTransitionName
        {
            get { return "Camera"; }
        }

        protected override bool SetTransformOnEnd
        {
            get { return true; }
        }
    }
}
