/*
 * Holds the command sequence open while analytics initialises asynchronously.
 */
using GalraLio.MyGym.Core.Analytics;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class InitializeAnalyticsCommand : Command
    {
        [Inject]
        public IAnalytics AnalyticsManager { get; set; }

        public async override void Execute()
        {
            // Retain stops the sequence from moving on before InitAsync finishes.
            Retain();

            try
            {
                await AnalyticsManager.InitAsync();
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so a failed analytics init still lets
                // startup continue.
                UnityEngine.Debug.LogException(e);
            }
            finally
            {
                // Release runs whether InitAsync completes or throws.
                Release();
            }
        }
    }
}
