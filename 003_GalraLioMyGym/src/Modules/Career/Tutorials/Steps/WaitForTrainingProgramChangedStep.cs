/*
 * Tutorial step that waits for a CustomTrainingView in the scene to report an updated training
 * sequence, then finishes.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using GalraLio.MyGym.Career.Views.UI.Windows;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Careerist/Wait For Training Changed")]
    public class WaitForTrainingProgramChangedStep : TutorialStep
    {
        [Inject]
        public ISelector Selector { set; get; }
        
        private CustomTrainingView view;

        public override void OnEnter()
        {
            base.OnEnter();

            // The view is looked up once on entry, so it must already be active in the scene.
            view = UnityEngine.Object.FindObjectOfType<CustomTrainingView>();
            view.SequenceUpdated += OnSequenceUpdated;
        }

        private void OnSequenceUpdated(TrainingSequence seq)
        {
            // Unsubscribing first means only the first update finishes the step, and the view
            // keeps no handler pointing back at it.
            view.SequenceUpdated -= OnSequenceUpdated;
            Finish();
        }
    }
}
