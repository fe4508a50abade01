/*
 * Shows the presenter's input-blocking rect, grey-filled if asked, and finishes at once. The rect
 * stays up while the state is active, and OnExit hides it again.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class BlockAnyInputStep : TutorialStep
    {
        public bool FillWithGreyColor;

        public override void OnEnter()
        {
            base.OnEnter();

            Presenter.ShowBlockRect(FillWithGreyColor);
            Finish();
        }
        public override void OnExit()
        {
            base.OnExit();
            
            Presenter.HideRect();
        }
    }
}
