using System;
using System.Threading.Tasks;
using GalraLio.MyGym;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Storables;
using Xunit;

namespace MyGym.Tests.Sport
{
    public class SportRulesTests
    {
        /// <summary>A sport exercise trains only with a free sportsman of its source grade and its sport resource in
        /// the storage: without the resource the training is refused (the window offers to buy it instead).</summary>
        [Fact]
        public void TrainingIsRefusedWithoutTheSportResource()
        {
            var resources = 0;
            var logic = new SportsmanTrainingLogic
            {
                Storage = Fake<IStorage>.With((name, args) => name == "GetResourcesCount" ? resources : null),
                LogicSportsmen = new LogicSportsmen { PersonManager = Fake<IPersonManager>.With((name, args) => name == "GetSportsmanCount" && (SportsmanType?)args[0] == SportsmanType.Sportsman_0 ? 1 : null) },
            };
            var exercise = new SportExercise { trainFrom = SportsmanType.Sportsman_0, trainTo = SportsmanType.Sportsman_1 };

            Assert.False(logic.HasResourcesForExercise(exercise));
            resources = 1;
            Assert.True(logic.HasResourcesForExercise(exercise));
            exercise.trainFrom = SportsmanType.Sportsman_1; // no free sportsman of that grade
            Assert.False(logic.HasResourcesForExercise(exercise));
        }

        /// <summary>A paid part skip of a training ("Skip 50%": the skip strategy answers GenericBooster once the
        /// bucks are spent) brings the exercise's end forward by the skip ratio of the time left.</summary>
        [Fact]
        public async Task PaidPartSkipBringsTheTrainingsEndForward()
        {
            var now = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            var data = new PersonSportsmanData(1, 1, RoomType.SportClub, SportsmanType.Sportsman_0) { state = PersonState.Workout, exerciseEndTime = now.AddSeconds(60) };
            var sportsman = new PersonSportsman(data)
            {
                DateTime = Fake<IDateTime>.With((name, args) => name == "get_UtcNow" ? now : null),
                SkipStrategy = Fake<ISkipStrategy>.With((name, args) => Task.FromResult(SkipResult.GenericBooster)),
                SkipSettings = new CustomSkipSettings { SkipRatio = 0.5f },
            };

            Assert.Equal(SkipResult.GenericBooster, await sportsman.TrySkipAsync());
            Assert.Equal(now.AddSeconds(30), sportsman.exerciseEndTime);
            Assert.Equal(PersonState.Workout, sportsman.state);
        }
    }
}
