/*
 * Checks TimerFloat's countdown through FastForward and Complete, and that saving and loading it
 * as JSON keeps its total and remaining time.
 */
using GalraLio.MyGym.Core.Timer;
using Newtonsoft.Json;
using Xunit;

namespace MyGym.Tests.Core
{
    public class TimerFloatTests
    {
        [Fact]
        public void CountsDownFastForwardsAndCompletes()
        {
            var timer = new TimerFloat(60f);
            Assert.InRange(timer.SecondsToFinish, 59f, 60f);

            timer.FastForward(45f);
            Assert.InRange(timer.SecondsToFinish, 14f, 15f);
            Assert.InRange(timer.Ratio, 0.74f, 0.76f);

            // Rewinding 100 seconds with 15 left gives about 60, not 115, so the remaining time is
            // held at the total.
            timer.FastForward(-100f);
            Assert.InRange(timer.SecondsToFinish, 59f, 60.01f); // the clock's float rounding may pass 60 by a hair

            timer.Complete();
            Assert.Equal(0f, timer.SecondsToFinish);
            Assert.Equal(1f, timer.Ratio, 3);
        }

        [Fact]
        public void SavedRemainingTimeIsRestoredOnLoad()
        {
            var timer = new TimerFloat(120f);
            timer.FastForward(100f);

            // A Json.NET round trip taken with 20 of the 120 seconds left.
            var loaded = JsonConvert.DeserializeObject<TimerFloat>(JsonConvert.SerializeObject(timer));

            Assert.Equal(120f, loaded.SecondsTotal);
            Assert.InRange(loaded.SecondsToFinish, 19f, 20f);
        }
    }
}
