/*
 * Tutorial step that branches on whether a MiniGameView exists in the scene, sending one of two
 * FSM events and finishing at once.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Mini Games/Check Mini Game Active")]
    public class CheckMiniGameStep : TutorialStep
    {
        public FsmEvent MiniGameActive;
        public FsmEvent MiniGameInactive;

        public override void OnEnter()
        {
            base.OnEnter();
            
            // FindObjectOfType returns only active objects, so an inactive view counts as no mini
            // game.
            var view = UnityEngine.Object.FindObjectOfType<MiniGameView>();

            var eventToSend = view != null ? MiniGameActive : MiniGameInactive;
            
            Fsm.Event(eventToSend);
            Finish();
        }
    }
}
