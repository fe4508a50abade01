/*
 * Executes by calling SpeedUpExercise with a factor of 2f on the injected Person, going through
 * the private AnimatedSkip helper.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Core.Strange.Commands.Game.Person
{
    public class SkipExerciseCommand : Command
    {
        [Inject]
        public Logic.Persons.Person Person { get; set; }

        public override void Execute()
        {
            AnimatedSkip();
        }

        private void AnimatedSkip()
        {
            Person.SpeedUpExercise(2f);
        }
    }
}
