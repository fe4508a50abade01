using GalraLio.MyGym.Core.Analytics;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    /// <summary>
    /// Runs the asynchronous analytics initialization inside a command.
    /// </summary>
    public class InitializeAnalyticsCommand : Command
    {
        [Inject]
        public IAnalytics AnalyticsManager { get; set; }

        public async override void Execute()
        {
            // Retain holds the command sequence until InitAsync completes.
            Retain();

            await AnalyticsManager.InitAsync();

            // If InitAsync throws, this line is not reached and the command stays retained.
            Release();
        }
    }
}
