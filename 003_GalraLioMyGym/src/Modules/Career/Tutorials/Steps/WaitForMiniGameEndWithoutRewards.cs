/*
 * Tutorial step that waits for the MiniGameCompleteWithoutRewards signal.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Mini Games/Wait For Mini Game End Without Rewards")]
    public class WaitForMiniGameEndWithoutRewards : WaitForSignalStep<MiniGameCompleteWithoutRewards>
    {
        protected override void OnSignal()
        {
            // Sends FinishEvent to the FSM directly instead of calling Finish, as the other wait
            // steps do.
            Fsm.Event(FinishEvent);
        }
    }
}
