/*
 * Turns the UI camera held by the GUIRoot singleton on or off from the Active variable, then
 * finishes at once.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ActivateUiCamera : TutorialStep
    {
        public FsmBool Active;
        
        public override void OnEnter()
        {
            base.OnEnter();

            GUIRoot.instance.UICamera.enabled = Active.Value;
            Finish();
        }
    }
}
