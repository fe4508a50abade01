/*
 * Tutorial step that reports StepIp's integer value through the injected IAnalytics
 * TutorialStepEvent and finishes at once.
 */
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Tutorial
{
    public class SendTutorialStepAnalyticsEvent : TutorialStep
    {
        public FsmInt StepIp;

        [Inject]
        public GalraLio.MyGym.Core.Analytics.IAnalytics Analytics { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            Analytics.TutorialStepEvent(StepIp.Value);
            
            Finish();
        }
    } 
}
