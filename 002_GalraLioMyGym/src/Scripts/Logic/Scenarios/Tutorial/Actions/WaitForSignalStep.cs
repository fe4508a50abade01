using HutongGames.PlayMaker;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// Listens to a signal while its state is active and hands each dispatch to OnSignal, which
    /// decides when the step is done (Finish or FinishEvent).
    /// </summary>
    public abstract class WaitForSignalStep<TSignal> : TutorialStep where TSignal : Signal
    {
        public FsmEvent FinishEvent;

        [Inject]
        public TSignal Signal { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            Signal.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            Signal.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal();
    }

    /// <summary>
    /// The same for a signal with two values, which OnSignal receives.
    /// </summary>
    public abstract class WaitForSignalStep<TSignal, T1, T2> : TutorialStep where TSignal : Signal<T1, T2>
    {
        public FsmEvent FinishEvent;

        [Inject]
        public TSignal Signal { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            Signal.AddListener(OnSignal);
        }

        public override void OnExit()
        {
            base.OnExit();
            Signal.RemoveListener(OnSignal);
        }

        protected abstract void OnSignal(T1 first, T2 second);
    }
}
