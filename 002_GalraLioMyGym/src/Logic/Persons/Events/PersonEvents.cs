/*
 * Declares the static events persons raise. Each event class names its delegate and repeats the
 * delegate's parameter types in order as type arguments of StaticEvent, so changing either means
 * changing both. Senders and listeners meet through the event type and never reference each other.
 * The events cover selection, state and type changes, birth, death, rooms, movement and facing,
 * the pending and running exercise lifecycle, emotes, appearance, sportsman type, level and
 * experience.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    // Static events of persons: sent by Person and its tasks, listened to by the person manager
    // (which forwards them to the presentation) and by other logic.

    public class SetSelectionEvent : StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>
    { public delegate void Delegate(Person person, bool selected, bool focus); }

    /// <summary>
    /// Listeners get both the old and the new state, so they can react to one particular
    /// transition.
    /// </summary>
    public class CharacterStateChangedEvent : StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>
    { public delegate void Delegate(Person person, PersonState oldState, PersonState newState); }

    /// <summary>
    /// A person's character appeared at destination: newly created, or restored from a save.
    /// </summary>
    public class CharacterBirthEvent : StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>
    { public delegate void Delegate(Person person, bool restored, Destination destination); }

    /// <summary>
    /// A person could not move to newRoom as newPersonType (such as a visitor turning sportsman
    /// with no room left for sportsmen).
    /// </summary>
    public class CharacterCannotTransferEvent : StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, Type>
    { public delegate void Delegate(Person person, string newRoom, Type newPersonType); }

    /// <summary>
    /// Carries only the int id, not the Person.
    /// </summary>
    public class CharacterDeathEvent : StaticEvent<CharacterDeathEvent.Delegate, int>
    { public delegate void Delegate(int id); }

    public class CharacterEnteredRoomEvent : StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>
    { public delegate void Delegate(Person person); }

    /// <summary>
    /// The kicked flag travels with the leave, so listeners can treat a forced removal apart from
    /// an ordinary exit.
    /// </summary>
    public class CharacterLeavingRoomEvent : StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>
    { public delegate void Delegate(Person person, bool kicked); }

    public class CharacterTypeChangedEvent : StaticEvent<CharacterTypeChangedEvent.Delegate, Person>
    { public delegate void Delegate(Person person); }

    public class CharacterSentencedEvent : StaticEvent<CharacterSentencedEvent.Delegate, Person>
    { public delegate void Delegate(Person person); }

    public class CharacterTransferEvent : StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>
    { public delegate void Delegate(Person person, RoomType newRoomName); }

    /// <summary>
    /// The completion callback travels with the event, so the sender hears the outcome, an int and
    /// a MovementResult, without subscribing to anything else.
    /// </summary>
    public class MoveCharacterEvent : StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, Action<int, MovementResult>>
    { public delegate void Delegate(Person person, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete); }

    public class StopCharacterEvent : StaticEvent<StopCharacterEvent.Delegate, Person>
    { public delegate void Delegate(Person person); }

    public class TeleportCharacterEvent : StaticEvent<TeleportCharacterEvent.Delegate, Person, Destination>
    { public delegate void Delegate(Person person, Destination destination); }

    public class ChangeCharacterMovementModeEvent : StaticEvent<ChangeCharacterMovementModeEvent.Delegate, Person, MovementMode>
    { public delegate void Delegate(Person person, MovementMode mode); }

    /// <summary>
    /// Scheduling carries the equipment, exercise, initiator and duration; the switch below keeps
    /// only exercise and duration, and cancel keeps only the equipment.
    /// </summary>
    public class CharacterSchedulePendingExerciseEvent : StaticEvent<CharacterSchedulePendingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan>
    { public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration); }

    public class CharacterSwitchPendingExerciseEvent : StaticEvent<CharacterSwitchPendingExerciseEvent.Delegate, Person, Exercise, TimeSpan>
    { public delegate void Delegate(Person person, Exercise exercise, TimeSpan duration); }

    public class CharacterCancelPendingExerciseEvent : StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Equipment>
    { public delegate void Delegate(Person person, Equipment equipment); }

    /// <summary>
    /// Seven arguments, one more than StaticEvent takes, so the handler list is kept here.
    /// </summary>
    public class CharacterStartExerciseEvent
    {
        /// <summary>
        /// Matches Send's seven parameters one for one.
        /// </summary>
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);

        /// <summary>
        /// Static and readonly: one handler list shared by every sender and listener for the life
        /// of the program.
        /// </summary>
        private static readonly StaticEventHandlers<Delegate> handlers = new StaticEventHandlers<Delegate>();

        public static StaticEventHandlers<Delegate> Event
        {
            get => handlers;
            // A compound assignment such as Event += h needs a setter to compile; this one ignores
            // its value, so the shared list is never replaced.
            set { }
        }

        /// <summary>
        /// Forwards all seven arguments unchanged to the shared handlers.
        /// </summary>
        public static void Send(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed) =>
            handlers.Invoke(person, equipment, exercise, initiator, duration, flags, speed);
    }

    /// <summary>
    /// Carries a float speed, like the start event, but no equipment or initiator.
    /// </summary>
    public class CharacterSwitchExerciseEvent : StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>
    { public delegate void Delegate(Person person, Exercise exercise, float speed); }

    /// <summary>
    /// Ending reports the same equipment, exercise and initiator as starting, plus the flags but no
    /// duration or speed.
    /// </summary>
    public class CharacterEndedExerciseEvent : StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
    { public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags); }

    /// <summary>
    /// The sender passes the loop count, whether to turn toward the camera and a callback with no
    /// arguments.
    /// </summary>
    public class PlayEmoteAnimationEvent : StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>
    { public delegate void Delegate(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete); }

    public class CharacterLookAtEvent : StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>
    { public delegate void Delegate(Person person, Destination lookAtDestination, Action onComplete); }

    /// <summary>
    /// Refusal and readiness to skip carry the same three values: person, equipment and exercise.
    /// </summary>
    public class CharacterRefusedExerciseEvent : StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Equipment, Exercise>
    { public delegate void Delegate(Person person, Equipment equipment, Exercise exercise); }

    public class CharacterReadyToSkipExerciseEvent : StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>
    { public delegate void Delegate(Person person, Equipment equipment, Exercise exercise); }

    public class CharacterAppearanceChangedEvent : StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>
    { public delegate void Delegate(Person person); }

    /// <summary>
    /// Typed on PersonSportsman rather than Person, so only a sportsman can be sent, together with
    /// the type it now has.
    /// </summary>
    public class SportsmanTypeChangedEvent : StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>
    { public delegate void Delegate(PersonSportsman sportsman, SportsmanType newSportsmanType); }

    /// <summary>
    /// Carries the new level as an int alongside the person.
    /// </summary>
    public class CharacterLevelUpEvent : StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>
    { public delegate void Delegate(Person person, int newLevel); }

    public class CharacterExperienceUpdatedEvent : StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>
    { public delegate void Delegate(Person person, int experience); }
}
