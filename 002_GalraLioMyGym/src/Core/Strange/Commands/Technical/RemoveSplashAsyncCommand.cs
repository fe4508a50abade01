/*
 * Ends startup timing when the splash is removed and reports the load duration to analytics. The
 * splash is hidden without a completion callback, so the sequence does not wait for the hide. The
 * stopwatch is then stopped and an event is sent whose name and extra parameter depend on
 * Game.LoadReason.
 */
using System.Collections.Generic;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Core.Custom;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public sealed class RemoveSplashAsyncCommand : Command
    {
        [Inject]
        public ISplash Splash { private get; set; }

        [Inject]
        public StartupWatch StartupWatch { private get; set; }

        [Inject]
        public IPlayerProfileManager ProfileManager { private get; set; }

        [Inject]
        public IAnalytics Analytics { private get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        public override void Execute()
        {
            // Passing null means nothing is told when hiding ends, unlike RemoveSplashCommand,
            // which waits for it.
            Splash.Hide(null);

            StartupWatch.Stop();
            SendAnalytics();
        }

        private void SendAnalytics()
        {
            // The duration is truncated to whole seconds. For example, 12,750 ms gives
            // TotalSeconds 12.75 and a parameter value of 12.
            var duration = System.TimeSpan.FromMilliseconds(StartupWatch.ElapsedMilliseconds);
            var eventName = string.Empty;
            var parameters = new List<GameEventParam>()
            {
                new GameEventParam("Duration", (int)duration.TotalSeconds)
            };

            // Each listed reason adds the profile level under its own key. For any other
            // LoadReason, eventName stays string.Empty and the event is sent with Duration only.
            switch (Game.LoadReason)
            {
                case LoadReason.General:
                    eventName = "Total Loading Duration";
                    parameters.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
                case LoadReason.Friend:
                    eventName = "Visit Friend Loading Duration";
                    parameters.Add(new GameEventParam("Friend level", ProfileManager.level));
                    break;
                case LoadReason.AfterFriend:
                    eventName = "Return from Friend Loading Duration";
                    parameters.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
                case LoadReason.Pause:
                    eventName = "Return from Pause Loading Duration";
                    parameters.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
            }

            Analytics.GameEvent(eventName, parameters.ToArray());
        }
    }
}
