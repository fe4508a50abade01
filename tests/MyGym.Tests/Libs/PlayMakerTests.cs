using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Libs
{
    [Collection("PlayerLoop")]
    public class PlayMakerTests
    {
        private class CountAction : FsmStateAction
        {
            public FsmInt Counter;
            public override void OnUpdate() { if (++Counter.Value == 2) Finish(); }
        }

        [Fact]
        public void FinishedActionsTakeTheFsmAlongItsFinishedTransition()
        {
            var go = new GameObject("fsm");
            var component = go.AddComponent<PlayMakerFSM>();
            var counter = component.FsmVariables.GetFsmInt("Counter");
            component.Fsm.AddState(new FsmState("Count", new CountAction { Counter = counter })).AddTransition("FINISHED", "Done");
            component.Fsm.AddState(new FsmState("Done"));

            for (int i = 0; i < 10 && component.Fsm.ActiveStateName != "Done"; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Equal("Done", component.Fsm.ActiveStateName);
            Assert.Equal(2, component.FsmVariables.GetFsmInt("Counter").Value);
            Object.DestroyImmediate(go);
        }
    }
}
