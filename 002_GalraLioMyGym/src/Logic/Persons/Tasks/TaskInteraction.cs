/*
 * Lets an idle or queued character play a social emote together with another character in the same
 * room for a set time. A character that can't perform a full idle only interacts in place, and
 * only when it is already close enough. One that can perform a full idle first walks to the other
 * through a move event and starts the emote from the movement callback. Setting both characters'
 * idleType to IdleInteraction works as a shared lock that the per-frame checks require, and
 * Cleanup hands both back to Idle. Clearing otherPersonId to the invalid id marks the partner as
 * released.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskInteraction : Task
    {
        /// <summary>
        /// Only the id is kept. Every use looks the person up again through the person manager and
        /// treats a null result as the partner having gone.
        /// </summary>
        private int otherPersonId;
        /// <summary>
        /// Remaining emote time, counted down in OnUpdate once the interaction is running.
        /// </summary>
        private TimeSpan emoteTime;
        private readonly AnimationSocial emote;
        /// <summary>
        /// True from sending the move event until OnMoveComplete runs. While it is set, OnUpdate
        /// reports Running without checking the interaction.
        /// </summary>
        private bool walking;

        public TaskInteraction(Person otherPerson, AnimationSocial emote, float emoteTime)
        {
            otherPersonId = otherPerson.id;
            this.emote = emote;
            // Seconds are converted to a TimeSpan so OnUpdate can subtract frame times; for
            // example, 3 seconds with 0.5-second frames completes on the sixth update.
            this.emoteTime = TimeSpan.FromSeconds(emoteTime);
        }

        protected override bool isInterruptable => true;

        /// <summary>
        /// The checks run in this order: the initiator is Idle or InQueue and not the selected
        /// character, and the other is Idle or InQueue and not selected. Both must then be in the
        /// same state, so Idle with InQueue fails. An Idle partner must be able to accept a task,
        /// and both must be in the same room. A full-idle initiator then passes regardless of
        /// distance because it will walk over; any other initiator must already be close enough.
        /// </summary>
        public static bool IsInteractionPossible(Person person, Person otherPerson)
        {
            // Conditions
            var selectedPersonId = person.PersonManager.selectedCharacterId;
            var otherState = otherPerson.state;
            var personState = person.state;

            // Initiator person idle/in queue? (Can't start interaction while exercising or other such things)
            if (personState == Data.Person.PersonState.Idle || personState == Data.Person.PersonState.InQueue)
            {
                // Initiator person is not selected character? (Player can't control their full idle, not perform interaction with them)
                if (person.id != selectedPersonId)
                {
                    // Other person is idle or queued?
                    if (otherState == Data.Person.PersonState.Idle || otherState == Data.Person.PersonState.InQueue)
                    {
                        // Other person is not selected character? (Player can't control their full idle, not perform interaction with them)
                        if (otherPerson.id != selectedPersonId)
                        {
                            // Both are idling or queued
                            if (personState == otherState)
                            {
                                // Other person is queued up OR can accept a task (queued is OK because it will eventually start)
                                if (otherState != PersonState.Idle || otherPerson.CanSetTask)
                                {
                                    // Same room
                                    if (person.roomName == otherPerson.roomName)
                                    {
                                        // Is this person a full idle person?
                                        return person.CanPerformFullIdle || IsCloseEnough(person, otherPerson);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares room distance with the balance table's interaction distance; a distance exactly
        /// equal to the limit still counts as close enough.
        /// </summary>
        public static bool IsCloseEnough(Person person, Person otherPerson)
        {
            return RoomCoordinates.Distance(person.position, otherPerson.position) 
                <= DataTables.instance.balanceData.Characters.Movement.interactionCloseEnoughDistance;
        }

        /// <summary>
        /// Returns true only when the interaction began in place or the walk was sent. Every
        /// failure path clears the partner id and puts this person back to Idle, so a failed start
        /// leaves this person unlocked.
        /// </summary>
        protected override bool OnStart()
        {
            if (otherPersonId != PersonData.InvalidId)
            {
                var otherPerson = Person.PersonManager.GetPerson(otherPersonId);

                if (otherPerson != null)
                {
                    // Should we walk, or just have an interaction?
                    if (!Person.CanPerformFullIdle)
                    {
                        // Interact in place with the other person
                        if (TryBeginInteraction(otherPerson))
                        {
                            // Can begin right away!
                            Person.idleType = Logic.Persons.Person.IdleType.IdleInteraction;
                            // In-place path: TryBeginInteraction has already locked the partner,
                            // so locking this person here completes the pair.
                            return true;
                        }
                        // Otherwise just fail, dont walk towards
                    }
                    else
                    {
                        // Is everything right? Both people are full idles?
                        if (IsInteractionPossible(Person, otherPerson)
                            && Person.idleType == Logic.Persons.Person.IdleType.Idle
                            && otherPerson.idleType == Logic.Persons.Person.IdleType.Idle)
                        {
                            // Signal that we occupied our full idle slot
                            Person.idleType = Logic.Persons.Person.IdleType.IdleInteraction;

                            // Begin actual walking to another person
                            walking = true;
                            // The walking path needs both characters to be plain Idle, and only
                            // this person is locked before moving. The partner is locked on
                            // arrival inside TryBeginInteraction, which still requires it to be
                            // Idle at that point.
                            Core.EventSystem.StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, Action<int, MovementResult>>.Send(
                                Person,
                                new PersonDestination(otherPerson),
                                DataTables.instance.balanceData.Characters.Movement.IdleInteractionMove,
                                OnMoveComplete);
                            return true;
                        }
                    }
                }
            }

            // Fail
            otherPersonId = PersonData.InvalidId;
            Person.idleType = Logic.Persons.Person.IdleType.Idle;
            return false;
        }

        protected override void OnDeactivated()
        {
            // Releases whatever lock is still held; when the partner id was already cleared, only
            // this person is checked.
            Cleanup(otherPersonId != PersonData.InvalidId ? Person.PersonManager.GetPerson(otherPersonId) : null);
        }

        protected override void OnAborted()
        {
            Cleanup(otherPersonId != PersonData.InvalidId ? Person.PersonManager.GetPerson(otherPersonId) : null);
        }

        /// <summary>
        /// After an in-place start or an arrival, every update re-checks that the pairing still
        /// holds: the interaction is still possible, both are still locked and both are still
        /// close. Any break cancels the task and releases both.
        /// </summary>
        protected override UpdateResult OnUpdate(float dt)
        {
            // Are we walking?
            if (!walking)
            {
                // Go on an interact
                if (otherPersonId != PersonData.InvalidId)
                {
                    var otherPerson = Person.PersonManager.GetPerson(otherPersonId);

                    if (otherPerson != null)
                    {
                        // Is interaction still valid? Is it still happening?
                        if (!IsInteractionPossible(Person, otherPerson) || Person.idleType != Logic.Persons.Person.IdleType.IdleInteraction
                            || otherPerson.idleType != Logic.Persons.Person.IdleType.IdleInteraction
                            || !IsCloseEnough(Person, otherPerson))
                        {
                            Cleanup(otherPerson);
                            return UpdateResult.Canceled;
                        }

                        // Decrease an emote time until it reaches zero, then end task
                        emoteTime -= TimeSpan.FromSeconds(dt);
                        // With 2 seconds left and dt of 0.5, the fourth update brings the time to
                        // zero and completes.
                        if (emoteTime <= TimeSpan.Zero)
                        {
                            Cleanup(otherPerson);
                            return UpdateResult.Complete;
                        }

                        return UpdateResult.Running;
                    }
                }

                // Invalid state
                Cleanup(null);
                // Reached when the partner id was cleared or the partner no longer exists, so only
                // this person can be released.
                return UpdateResult.Canceled;
            }

            return UpdateResult.Running;
        }

        /// <summary>
        /// Reports false when the child task was canceled and true otherwise.
        /// </summary>
        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            return !isCanceled;
        }

        /// <summary>
        /// Locks the partner, turns both characters toward each other and starts the same emote on
        /// both. It never sets this person's idleType: OnStart does that for the in-place path, and
        /// the walking path set it before moving. The -1 and false arguments are passed straight to
        /// the emote event.
        /// </summary>
        private bool TryBeginInteraction(Person otherPerson)
        {
            // Interaction possible, other person free and close enough?
            if (IsInteractionPossible(Person, otherPerson)
                && otherPerson.idleType == Logic.Persons.Person.IdleType.Idle
                && IsCloseEnough(Person, otherPerson))
            {
                // Make sure to lock otherPerson too
                otherPerson.idleType = Logic.Persons.Person.IdleType.IdleInteraction;

                // Look at each other
                Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                    Person,
                    new PersonDestination(otherPerson),
                    null);

                Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                    otherPerson,
                    new PersonDestination(Person),
                    null);

                // Play animation
                Core.EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
                    Person,
                    emote,
                    -1,
                    false,
                    null);

                Core.EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
                    otherPerson,
                    emote,
                    -1,
                    false,
                    null);

                return true;
            }

            return false;
        }

        private void OnMoveComplete(int personId, MovementResult result)
        {
            // Cleared first so that OnUpdate starts validating the interaction on its next call. A
            // movement that did not complete, a vanished partner or a failed start all end in
            // Abort.
            walking = false;

            if (result == MovementResult.Complete && otherPersonId != PersonData.InvalidId)
            {
                var otherPerson = Person.PersonManager.GetPerson(otherPersonId);

                if (otherPerson != null && TryBeginInteraction(otherPerson))
                {
                    return;
                }
            }

            // Fail
            Abort();
        }

        /// <summary>
        /// Each person is stopped and returned to Idle only while it is still Idle or InQueue and
        /// still marked IdleInteraction, so a person that moved on to another state or idle type is
        /// left untouched. Clearing the id makes later deactivation or abort calls skip the
        /// partner.
        /// </summary>
        private void Cleanup(Person otherPerson)
        {
            // Make sure to leave interaction
            if (otherPerson != null && (otherPerson.state == Data.Person.PersonState.Idle || otherPerson.state == Data.Person.PersonState.InQueue)
                && otherPerson.idleType == Logic.Persons.Person.IdleType.IdleInteraction)
            {
                Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(otherPerson);
                otherPerson.idleType = Logic.Persons.Person.IdleType.Idle;
            }
            if ((Person.state == Data.Person.PersonState.Idle || Person.state == Data.Person.PersonState.InQueue)
                && Person.idleType == Logic.Persons.Person.IdleType.IdleInteraction)
            {
                Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(Person);
                Person.idleType = Logic.Persons.Person.IdleType.Idle;
            }

            otherPersonId = PersonData.InvalidId;
        }
    }
}
