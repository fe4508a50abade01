/*
 * Tutorial step that dispatches a window request with event-map options for a window type chosen
 * in PlayMaker, then finishes.
 */
using HutongGames.PlayMaker;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Career.Views.UI.Windows;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Open Events Map Window")]
    public class OpenSportEventsMapStep : TutorialStep
    {
        public FsmString EventToOpen;
        public FsmBool SelectFirstSportsman;
        public PlayMakerWindowType TypeToOpen;

        [Inject]
        public WindowWithOptionsRequest WindowRequestSignal { set; get; }

        public override void OnEnter()
        {
            base.OnEnter();
            // Unlike ForceSportEventToOpenStep, the options travel with the request itself, so
            // nothing is left on an opener to clear later. ToRealType converts the
            // PlayMaker-facing window type into the type passed with the signal.
            WindowRequestSignal.Dispatch(
                PlayMakerWindowsHelper.ToRealType(TypeToOpen), 
                new EventMapWindowOptions {EventToOpen = EventToOpen.Value, SelectFirstSportsmen = SelectFirstSportsman.Value});

            Finish();
        }
    }
}
