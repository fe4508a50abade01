/*
 * Checks visitor, trainer and animation-loop rules by building the game's own objects directly,
 * with fakes standing behind the managers and the clock. The shared DataTables singleton is filled
 * through reflection, so every test that reads it first calls SetUpTables to replace the balance
 * and trainer-level tables. Helper methods build a one-exercise estate type, machines in a chosen
 * state and visitor quests. Each test then drives state changes and checks the result. Handlers
 * added to static events are removed in finally blocks so they do not fire in later tests.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Characters;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.AnimatorHelpers;
using GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours;
using Xunit;

namespace MyGym.Tests.Persons
{
    /// <summary>
    /// The rules visitors and trainers rest on, through the game's own classes. They share the
    /// data tables, so they run one after another.
    /// </summary>
    [Collection("DataTables")]
    public class PersonsRulesTests
    {
        private static void SetTable(string name, object value)
        {
            // The property is looked up by name on the type and set on the singleton instance;
            // Type.GetProperty returns null for a name with no public property, so the call then
            // throws.
            typeof(DataTables).GetProperty(name).SetValue(DataTables.instance, value);
        }

        /// <summary>
        /// A treadmill type: one exercise of 10 minutes worth 5 coins and 3 experience.
        /// </summary>
        private static Exercise TreadmillExercise(int id)
        {
            // The offsets keep the estate and exercise ids apart: an id of 1 gives estate 101 and
            // exercise 201.
            var estate = new EstateType { id = 100 + id, itemType = EstateType.Subtype.Training };
            var exercise = new Exercise { id = 200 + id, duration = TimeSpan.FromMinutes(10), equipment = estate };
            exercise.profits.coins = 5;
            exercise.profits.exp = 3;
            // Both the exercise array and the id array are filled, so lookups by object and by id
            // find the same single exercise.
            estate.exercises = new[] { exercise };
            estate.exercisesIds = new[] { exercise.id };
            return exercise;
        }

        private static Equipment Machine(int id, Exercise exercise, EquipmentState state)
        {
            var equipment = new Equipment
            {
                SaveRequested = new SaveRequested(),
                EquipmentStateChanged = new EquipmentStateChanged()
            };
            // The machine's estate type comes from the exercise, so it matches that exercise; the
            // state is set in the initializer, so a machine starts Working or Idle as each test
            // needs.
            equipment.Init(new EquipmentData(id, exercise.equipment, RoomType.Club, 100) { state = state });
            return equipment;
        }

        private static VisitorQuestLogic QuestFor(int visitorId, Exercise exercise, int times)
        {
            var quest = new VisitorQuestLogic(new VisitorQuestData(visitorId), null);
            // The single objective asks for the exercise a given number of times; the trainer test
            // asks for 3, so its two offline completions leave the quest unfinished.
            quest.AddObjective(new VisitorQuestObjectiveData
            {
                type = VisitorQuestType.Exercise, exercise = exercise, iterationsGoal = times
            });
            return quest;
        }

        private static void SetUpTables()
        {
            // Only the fields these tests reach are filled: the two movement settings and the
            // 15-minute threshold that the trainer's 10-minute absence stays under.
            var balance = new BalanceData();
            balance.Characters.Movement.EnteringRoom = new MovementSettings();
            balance.Characters.Movement.MoveInQueue = new MovementSettings();
            balance.Characters.Trainers.offlineTrainerActivationMinPassedTime = TimeSpan.FromMinutes(15);
            SetTable(nameof(DataTables.balanceData), balance);
            // A single trainer level entry, allowing one client.
            SetTable(nameof(DataTables.trainerLevels), new[] { new TrainerLevels { exp = 100, clients = 1 } });
        }

        [Fact]
        public void VisitorLeavesUnservedWhenNoEquipmentIsFreeForItsExercise()
        {
            SetUpTables();
            var exercise = TreadmillExercise(1);
            var busy = Machine(1, exercise, EquipmentState.Working);
            var equipments = new Dictionary<int, Equipment> { [busy.id] = busy };
            var visitor = new PersonVisitor(new PersonVisitorData(7, 1, RoomType.Club, new VisitorQuestData(7)))
            {
                // The fake answers only the Equipments getter, and it returns the same dictionary
                // each time, so machines added to or removed from it later are seen by the
                // visitor.
                EquipmentManager = Fake<IEquipmentManager>.With((name, args) => name == "get_Equipments" ? equipments : null)
            };
            visitor.visitorQuest = QuestFor(7, exercise, 1);
            visitor.ChangeState(PersonState.Idle);
            var left = new List<int>();
            // Records the id of each person that raises the static leaving event; the handler is
            // removed in finally.
            CharacterLeavingRoomEvent.Delegate onLeaving = (person, kicked) => left.Add(person.id);
            CharacterLeavingRoomEvent.Event += onLeaving;
            try
            {
                // Waiting short of its patience, it stays; once a treadmill is free, the wait starts over.
                visitor.UpdatePatience(PersonVisitor.unservedPatienceSeconds - 1f);
                Assert.Equal(PersonState.Idle, visitor.state);
                var free = Machine(2, exercise, EquipmentState.Idle);
                equipments[free.id] = free;
                // Given every machine, including the busy one, the selection returns the idle
                // machine and the visitor's quest exercise.
                Assert.Same(free, visitor.SelectTrainingEquipmentCandidateAndExercise(equipments.Values, out var chosen));
                Assert.Same(exercise, chosen);
                // With a free machine available, this update resets the unserved time to 0 instead
                // of adding 10 seconds.
                visitor.UpdatePatience(10f);
                Assert.Equal(0f, visitor.unservedSeconds);

                // With nothing free for its exercise it gives up after its patience and leaves.
                equipments.Remove(free.id);
                visitor.UpdatePatience(PersonVisitor.unservedPatienceSeconds - 1f);
                Assert.Equal(PersonState.Idle, visitor.state);
                // Trace: the earlier update gives patience minus 1 second, and 2 more gives
                // patience plus 1, which is past the limit, so the visitor switches to Leaving and
                // raises the event once with id 7.
                visitor.UpdatePatience(2f);
                Assert.Equal(PersonState.Leaving, visitor.state);
                Assert.Equal(new[] { 7 }, left);
                Assert.False(visitor.visitorQuest.Completed);
            }
            finally
            {
                CharacterLeavingRoomEvent.Event -= onLeaving;
            }
        }

        /// <summary>
        /// While the game is closed a trainer keeps its client training on free equipment, one
        /// exercise after another on the game clock: what ended before the return counts for the
        /// client's quest, what is still running goes on live; a short absence does nothing.
        /// </summary>
        [Fact]
        public void TrainerTrainsItsClientWhileTheGameIsClosed()
        {
            SetUpTables();
            var now = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            // The clock fake always returns this fixed UTC time for UtcNow, so expected end times
            // can be computed from it.
            var clock = Fake<IDateTime>.With((name, args) => name == "get_UtcNow" ? (object)now : null);
            var exercise = TreadmillExercise(3);
            var treadmill = Machine(3, exercise, EquipmentState.Idle);
            var equipments = new Dictionary<int, Equipment> { [treadmill.id] = treadmill };
            var persons = new Dictionary<int, Person>();
            var personManager = Fake<IPersonManager>.With((name, args) => name == "get_persons" ? persons : null);

            var trainerData = new PersonTrainerData(1, 1, RoomType.Club);
            // The trainer's first client slot holds id 2, the client registered in the same
            // persons dictionary below.
            trainerData.clientIds[0] = 2;
            persons[1] = new PersonTrainer(trainerData) { PersonManager = personManager };
            var visitorData = new PersonVisitorData(2, 1, RoomType.Club, new VisitorQuestData(2));
            // The client wraps the visitor data, so it shares its id 2 and quest data, and it
            // reads the time from the fixed clock.
            var client = new PersonTrainerClient(new PersonTrainerClientData(visitorData)) { PersonManager = personManager, DateTime = clock };
            client.ChangeState(PersonState.Idle);
            client.visitorQuest = QuestFor(2, exercise, 3);
            persons[2] = client;
            var objective = client.visitorQuest.Objectives[0];

            var finishing = StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event;
            CharacterFinishingExerciseEvent.Delegate onFinishing =
                (person, equipment, done, initiator, flags) => ((PersonVisitor)person).visitorQuest.CompleteStep(done, equipment.upgradeLevel);
            finishing += onFinishing;
            try
            {
                // 10 minutes away, below the 15 minutes the trainer needs: nothing happens.
                new OfflineTrainer(RoomType.Club, equipments, persons, now, TimeSpan.FromMinutes(10)).Simulate();
                Assert.Equal(0, objective.IterationsDone);
                Assert.Equal(PersonState.Idle, client.state);

                // 25 minutes away: two 10-minute exercises are done, the third started 5 minutes ago.
                new OfflineTrainer(RoomType.Club, equipments, persons, now, TimeSpan.FromMinutes(25)).Simulate();
                Assert.Equal(2, objective.IterationsDone);
                Assert.Equal(PersonState.Workout, client.state);
                Assert.Equal(EquipmentState.Working, treadmill.state);
                // Trace: exercises run from 0 to 10 and from 10 to 20 minutes of the absence, and
                // the third starts at 20, which is 5 minutes before now; with a 10-minute duration
                // it ends at now plus 5.
                Assert.Equal(now.AddMinutes(5), client.exerciseEndTime);
                Assert.Equal(ExerciseInitiator.Trainer, client.exerciseInitiator);
            }
            finally
            {
                // Removes the handler from the static event so it does not fire in later tests.
                finishing -= onFinishing;
            }
        }

        /// <summary>
        /// An emote waits for a count of completed loops: a state's first cycle, ended in update, counts as one,
        /// as it does when it is signalled on exit.
        /// </summary>
        [Fact]
        public void AnimationStateCountsItsFirstFinishedCycleAsOneLoop()
        {
            var actor = new UnityEngine.GameObject("actor");
            var router = actor.AddComponent<AnimationCompleteRouter>();
            var animator = actor.AddComponent<UnityEngine.Animator>();
            animator.runtimeAnimatorController = new UnityEngine.RuntimeAnimatorController();
            // The completion behaviour is placed on the controller, and the router on the same
            // object raises the loop counts that the list collects.
            animator.runtimeAnimatorController.behaviours.Add(UnityEngine.ScriptableObject.CreateInstance<AnimationCompleteStateBehaviour>());
            var loops = new List<int>();
            router.animationCompleteEvent.AddListener(loops.Add);

            // The zero-length update starts the state; each of the two 1-second updates then adds
            // one entry, so the list reads 1 and then 2.
            animator.Update(0f);
            animator.Update(1f);
            animator.Update(1f);

            Assert.Equal(new[] { 1, 2 }, loops);
        }
    }
}
