/*
 * Strange view that turns Unity's application lifecycle messages into injected signals and service
 * calls. Focus and pause changes are dispatched as signals. The user reporting service is
 * configured on Awake and updated every frame. On quit, an analytics event records the time since
 * startup.
 */
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.UserReport.api;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Core.Strange
{
    using View = strange.extensions.mediation.impl.View;
    public class UnityEventsListener : View
    {
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }
        
        [Inject]
        public ApplicationFocusSignal ApplicationFocusSignal { get; set; }
        
        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        [Inject]
        public IUserReporting UserReporting { get; set; }

        protected override void Awake()
        {
            // Runs first so the view registers with its context before the injected UserReporting
            // is used.
            base.Awake();
            
            UserReporting?.Configure();
        }

        private void Update()
        {
            UserReporting?.Update();
        }

        [UsedImplicitly]
        private void OnApplicationFocus(bool hasFocus)
        {
            ApplicationFocusSignal?.Dispatch(hasFocus);
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool pause)
        {
            ApplicationPausedSignal?.Dispatch(pause);
        }

        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            // The analytics service is resolved from the binder at quit time. If it resolves to
            // null, no event is sent.
            var analytics = Binder.GetInstance<IAnalytics>();
            // Time.realtimeSinceStartup is in seconds and keeps counting while the game is paused.
            analytics?.GameEvent("Application Quit", new GameEventParam("Time", Time.realtimeSinceStartup));
        }
    }
}
