/*
 * Hides the presenter's input-blocking rect and finishes at once, removing a block left up by an
 * earlier step.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class InputUnblockStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();

            Presenter.HideRect();
            Finish();
        }
    }
}
