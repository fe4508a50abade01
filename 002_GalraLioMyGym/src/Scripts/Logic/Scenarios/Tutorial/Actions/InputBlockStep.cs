/*
 * Shows the presenter's input-blocking rect, grey-filled if asked, and finishes at once. The rect
 * is left up after the state ends.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class InputBlockStep : TutorialStep
    {
        public bool FillWithGreyColor;

        public override void OnEnter()
        {
            base.OnEnter();

            Presenter.ShowBlockRect(FillWithGreyColor);
            Finish();
        }
    }
}
