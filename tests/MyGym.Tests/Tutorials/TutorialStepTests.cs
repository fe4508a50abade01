/*
 * Builds a PlayMaker FSM in code. A FindObjectWithTutorialAnchorStep state moves on FINISHED to a
 * Next state, and a stub Game Context's binder injects nothing. Frames run with no TutorialAnchor
 * in the scene, and the state must hold. An anchor is then added, and within one frame the step
 * must store it in the Anchor variable and the FSM must move on.
 */
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Tutorials
{
    [Collection("PlayerLoop")]
    public class TutorialStepTests
    {
        /// <summary>
        /// The scene's "Game Context" that tutorial steps take their injector from; the step under
        /// test needs nothing injected.
        /// </summary>
        private class GameContext : MonoBehaviour, IBinderProvider
        {
            /// <summary>
            /// Returns every target unchanged and ignores uninjection, so the step gets no
            /// dependencies.
            /// </summary>
            private sealed class NoInjection : IInjector
            {
                public object Inject(object target) => target;
                public object Inject(object target, bool attemptConstructorInjection) => target;
                public void Uninject(object target) { }
            }

            public IInjectionBinder Binder { get; } = new InjectionBinder { injector = new NoInjection() };
        }

        [Fact]
        public void StepWaitsForItsConditionThenCompletesAndTheScenarioMovesOn()
        {
            var context = new GameObject("Game Context");
            context.AddComponent<GameContext>();
            var scenario = new GameObject("Scenario").AddComponent<PlayMakerFSM>();
            // The step writes the object it finds into this FSM variable, which the test then
            // reads.
            var found = scenario.FsmVariables.Get<FsmGameObject>("Anchor");
            // A new FsmBool is left at its default, false.
            var step = new FindObjectWithTutorialAnchorStep { Result = found, OrderBySiblingIndex = new FsmBool() };
            scenario.Fsm.AddState(new FsmState("Find anchor", step)).AddTransition("FINISHED", "Next");
            scenario.Fsm.AddState(new FsmState("Next"));

            // Three frames with no anchor present: the step must keep waiting and leave the result
            // empty.
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Equal("Find anchor", scenario.Fsm.ActiveStateName);
            Assert.Null(found.Value);

            var anchor = new GameObject("Shop button");
            anchor.AddComponent<TutorialAnchor>();
            // One frame after the anchor appears must be enough for the step to find it and fire
            // FINISHED.
            PlayerLoop.RunFrame(0.1f);

            Assert.Equal("Next", scenario.Fsm.ActiveStateName);
            Assert.Same(anchor, found.Value);
            // Destroyed at once so later tests in the PlayerLoop collection don't find this
            // anchor, FSM or context.
            Object.DestroyImmediate(anchor);
            Object.DestroyImmediate(scenario.gameObject);
            Object.DestroyImmediate(context);
        }
    }
}
