/*
 * Tutorial step that finishes when a SingleExerciseStarted signal arrives.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Careerist/Wait For Single Exercise Start")]
    public class WaitForSingleExerciseStart : WaitForSignalStep<SingleExerciseStarted, Careerist, Exercise>
    {
        /// <summary>
        /// Both the Careerist and the exercise are ignored, so the first exercise started by any
        /// Careerist finishes the step.
        /// </summary>
        protected override void OnSignal(Careerist k, Exercise v)
        {
            Finish();
        }
    }
}
