/*
 * PlayMaker state action that, on entry, finishes the Scenario component on the FSM's GameObject
 * and then ends itself.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.PlayMaker;

namespace GalraLio.MyGym.Logic.Scenarios.CutScenes
{
    public class FinishScenario : InjectableFsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Fsm.GameObject.GetComponent<Scenario>().Finish();
            Finish();
        }
    }
}
