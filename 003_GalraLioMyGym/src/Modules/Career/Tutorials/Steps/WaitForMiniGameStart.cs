/*
 * Tutorial step that finishes as soon as the MiniGameStarted signal arrives.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Mini Games/Wait For Mini Game Start")]
    public class WaitForMiniGameStart : WaitForSignalStep<MiniGameStarted>
    {
        protected override void OnSignal()
        {
            // The signal carries no data, so any mini-game start counts.
            Finish();
        }
    }
}
