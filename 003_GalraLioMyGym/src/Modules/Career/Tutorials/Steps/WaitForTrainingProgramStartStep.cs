/*
 * Tutorial step that finishes when a TrainingSequenceStarted signal arrives.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Wait For Training Program Start")]
    public class WaitForTrainingProgramStartStep : WaitForSignalStep<TrainingSequenceStarted, TrainingSequence, Careerist>
    {
        /// <summary>
        /// The sequence and Careerist arguments are unused, so any program started by any Careerist
        /// completes the step.
        /// </summary>
        protected override void OnSignal(TrainingSequence k, Careerist v)
        {
            Finish();
        }
    }
}
