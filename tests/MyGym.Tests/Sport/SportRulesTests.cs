using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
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
    }
}
