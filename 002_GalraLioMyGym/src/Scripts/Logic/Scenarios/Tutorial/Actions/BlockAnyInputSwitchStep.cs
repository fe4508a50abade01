/*
 * Switches the presenter's input-blocking rect on (grey-filled if asked) or off from Block, then
 * finishes at once. Nothing is undone on exit, so the change lasts past this state.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class BlockAnyInputSwitchStep : TutorialStep
    {
        public bool FillWithGreyColor;
        public bool Block;

        public override void OnEnter()
        {
            base.OnEnter();

            if (Block)
            {
                Presenter.ShowBlockRect(FillWithGreyColor);
            }
            else
            {
                Presenter.HideRect();
            }

            Finish();
        }
    }
}
