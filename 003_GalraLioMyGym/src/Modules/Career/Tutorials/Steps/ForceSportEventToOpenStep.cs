/*
 * Tutorial step that attaches event-map options to the HUD's opener for the event map window,
 * carrying the event to open and whether the first sportsman is selected. The options stay on the
 * opener after the step finishes and are cleared only when the step exits.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Career.Views.UI.Windows;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Career/Open Sport Event")]
    public class ForceSportEventToOpenStep : TutorialStep
    {
        public FsmString EventToOpen;
        public FsmBool SelectFirstSportsman;

        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.gui.hud.GetWindowOpener(new EventMapWindowType())
                    .Options = new EventMapWindowOptions {EventToOpen = EventToOpen.Value, SelectFirstSportsmen = SelectFirstSportsman.Value};

            // The step finishes right after setting the options; they stay on the opener until
            // OnExit resets them to null.
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.gui.hud.GetWindowOpener(new EventMapWindowType()).Options = null;
        }
    }
}
