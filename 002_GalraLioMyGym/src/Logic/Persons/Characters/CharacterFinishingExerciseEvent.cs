using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons.Characters
{
    /// <summary>
    /// Sent while an exercise is being finished, before the equipment is freed and before
    /// CharacterEndedExerciseEvent, so quests count the exercise first.
    /// </summary>
    public class CharacterFinishingExerciseEvent : StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
    {
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
    }

    /// <summary>
    /// Sent when the player collects a visitor's quest, while the visitor is still there.
    /// </summary>
    public class VisitorQuestClaimedRequest : StaticEvent<VisitorQuestClaimedRequest.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
