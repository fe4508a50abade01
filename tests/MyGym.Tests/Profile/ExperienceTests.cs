/*
 * Adds 300 experience to a level-1 ExpLevel and expects a jump to level 3 with one LeveledUp event
 * carrying 3. ExpFract 0.25 is progress into level 3: (300 - 250) / (450 - 250) = 50 / 200.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.PlayerProfile;
using Xunit;

namespace MyGym.Tests.Profile
{
    public class ExperienceTests
    {
        [Fact]
        public void ExperienceCrossingTwoLevelsRaisesTheLevelByTwoAtOnce()
        {
            // Cumulative table: level 1 ends at 100, level 2 at 250, level 3 at 450.
            var expLevel = new ExpLevel(0, 0m, 1, new[] { 0, 100, 250, 450, 700 });
            var levelUps = new List<int>();
            expLevel.LeveledUp += levelUps.Add;

            expLevel.AddExp(300);

            Assert.Equal(3, expLevel.Level);
            Assert.Equal(300, expLevel.Experience);
            Assert.Equal(0.25m, expLevel.ExpFract);
            Assert.Equal(new[] { 3 }, levelUps);
        }
    }
}
