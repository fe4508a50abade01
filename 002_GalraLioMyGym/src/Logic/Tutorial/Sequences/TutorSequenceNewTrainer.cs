/*
 * Scripts the arrival of a new trainer at the club room. Init needs a ClubRoom, and Start queues a
 * chain of steps that base.Start then runs in order. The steps show the club room and freeze room
 * activation, run the "Car" cut scene, spawn a named trainer watched by the persons queued in the
 * room, play a greeting and staggered applause, walk the trainer in, and ask the player to rename
 * it. The room, trainer and watchers are kept in fields so later steps can use what earlier steps
 * produced.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI.Trainers;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    public class TutorSequenceNewTrainer : TutorSequenceBase
    {
        Room room;
        PersonTrainer trainer;
        /// <summary>
        /// A fixed set of watchers, taken when the trainer spawns. The applause and entry steps act
        /// on this same set.
        /// </summary>
        Person[] inQueuePersons;

        [Inject] public IRoomManager RoomManager { get; set; }

        [Inject] public IPersonManager PersonManager { get; set; }

        [Inject] public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [Inject] public CutScenesDirector CutScenesDirector { get; set; }

        [Inject] public LogicTrainers LogicTrainers { get; set; }

        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }

        public override string ID
        {
            get { return "TutorSequenceNewTrainer"; }
        }

        public override bool IsNeeded
        {
            get { return false; }
        }

        public override bool IsRepeatable
        {
            get { return true; }
        }

        public override bool NeedBlockGameSave
        {
            get { return false; }
        }

        public override bool NeedBlockHUD
        {
            get { return true; }
        }

        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }
            room = RoomManager.Get<ClubRoom>();
            if (room == null)
            {
                // Without a ClubRoom the sequence does not initialize. Because the sequence is
                // repeatable, trainer is cleared next so nothing carries over from an earlier run.
                return false;
            }

            trainer = null;
            return true;
        }

        public override void Start()
        {
            AddStep()
                .DebugName("Activate Room")
                .BreakAtStartIf(() => room == null, true)
                .Do(() =>
                {
                    Presenter.ShowBlockRect(false);
                    // A room switch is requested only when the club room is not already active.
                    // Until then holds the step until it is, and DoAtFinish stops room activation
                    // until CommonFinalizer allows it again.
                    if (RoomManager.ActiveRoom != room)
                    {
                        RoomManager.TryTransitTo(RoomType.Unknown);
                    }
                })
                .Until(() => RoomManager.ActiveRoom == room)
                .DoAtFinish(() => { RoomManager.AllowRoomsActivation(false); });

            AddStep()
                .DebugName("Trainer's car arrives to gym")
                .Do(() => CutScenesDirector.Run("Car"));

            AddStep()
                .DebugName("Trainer gets out of car")
                .Delay(7f)
                .Do(() =>
                {
                    //2) trainer spawn

                    PersonTrainer[] cachedTrainers = LogicTrainers.Trainers.ToArray();
                    // The name is looked up by the current trainer count. For example, with 2
                    // trainers key 2 is tried, and when it is missing the name falls back to
                    // "Trainer 2".
                    TrainerName tn;
                    string tName = DataTables.instance.trainerNames.TryGetValue(
                        cachedTrainers.Length,
                        out tn
                    )
                        ? tn.name
                        : "Trainer " + cachedTrainers.Length;

                    trainer = PersonManager.CreateTrainer(
                        RoomType.Unknown,
                        Person.EntranceMode.NoMove,
                        tName
                    );

                    // CreateTrainer can return null. In that case no watchers are chosen and the
                    // greeting step breaks off at start.
                    if (trainer != null)
                    {
                        PersonDestination trainerDestination = new PersonDestination(trainer, 1f);
                        inQueuePersons = SelectInQueuePersons().ToArray();
                        // Each watcher gets an endless, interruptible task that sends a look-at
                        // toward the trainer when it is activated, so the watcher keeps facing the
                        // trainer until its task is replaced.
                        foreach (Person person in inQueuePersons)
                        {
                            person.SetTask(
                                new TaskDelegate(
                                    new TaskDelegate.Settings
                                    {
                                        isInterruptable = task => true,
                                        onActivated = task => StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, System.Action>.Send(person, trainerDestination, null),
                                        onUpdate = (task, dt) => Task.UpdateResult.Running
                                    }
                                )
                            );
                        }
                        // An endless task holds the trainer in place until the greeting step
                        // clears it.
                        trainer.AddTask(
                            new TaskDelegate(
                                new TaskDelegate.Settings
                                {
                                    isInterruptable = task => true,
                                    onUpdate = (task, dt) => Task.UpdateResult.Running
                                }
                            )
                        );
                    }
                });

            AddStep()
                .DebugName("Trainers greeting")
                .BreakAtStartIf(() => trainer == null, true)
                .Delay(1f)
                .Do(() =>
                {
                    // The holding task is removed first so that the greeting emote can play.
                    trainer.ResetTasks();
                    StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(
                        trainer,
                        AnimationSocial.TrainerHello,
                        1,
                        false,
                        null
                    );
                });

            AddStep()
                .DebugName("Crowd applauds")
                .Delay(1f)
                .Do(() =>
                {
                    foreach (Person person in inQueuePersons)
                    {
                        // Each clap starts after a random delay of up to 0.33 s, so the crowd does
                        // not clap in sync.
                        float updateDelay = Random.Range(0f, 0.33f);
                        person.SetTask(
                            new TaskDelegate(
                                new TaskDelegate.Settings
                                {
                                    isInterruptable = task => true,
                                    onUpdate = (task, dt) =>
                                    {
                                        if (updateDelay > 0)
                                        {
                                            updateDelay -= dt;
                                        }
                                        // The event is sent once. For example, with a delay of 0.2
                                        // and a dt of 0.1 per update, the delay goes to 0.1 and
                                        // then to 0, and the clap fires on the second update.
                                        // Setting it to float.MinValue then makes the second test
                                        // false for good. A delay that starts at 0 fires on the
                                        // first update.
                                        if (updateDelay <= 0 && updateDelay > float.MinValue)
                                        {
                                            StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, System.Action>.Send(
                                                person,
                                                AnimationSocial.TrainerClapping,
                                                -1,
                                                false,
                                                null
                                            );
                                            updateDelay = float.MinValue;
                                        }

                                        return Task.UpdateResult.Running;
                                    }
                                }
                            )
                        );
                    }
                });

            AddStep()
                .DebugName("Trainer gets into gym")
                .Delay(1.75f)
                .Do(() =>
                {
                    foreach (Person person in inQueuePersons)
                    {
                        // The watchers are stopped and their endless tasks cleared, which frees
                        // them from the scene before the trainer walks in.
                        StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                        person.ResetTasks();
                    }

                    // The step ends only when Until sees the trainer back in the Idle state after
                    // entering.
                    trainer.EnterRoom(Person.EntranceMode.ImmediateEntranceFast);
                })
                .Until(() => trainer.state == PersonState.Idle);

            AddStep()
                .DebugName("Set name for trainer")
                .Delay(2f)
                .ShowTutorialMessage("Set name for trainer")
                .Do(() =>
                {
                    // The confirm window shows localized texts. Confirming it opens the info
                    // window for the new trainer.
                    Presenter.gui.confirmWnd.OnCustom(
                        Loc.Get("idNewTrainer"),
                        Loc.Get("idTrainerRenameRequest")
                    );

                    Presenter.gui.confirmWnd.OnConfirm = () =>
                    {
                        WindowWithOptionsRequest.Dispatch(
                            new View.UI.WindowTypes.TrainerInfoWindowType(),
                            new TrainerInfoWindowOptions(trainer)
                        );
                    };
                    // The HUD, camera and room activation come back while the prompt is still
                    // showing. CompleteSequence calls this again.
                    CommonFinalizer();
                });

            base.Start();
        }

        protected override void CompleteSequence()
        {
            CommonFinalizer();
            base.CompleteSequence();
            // Saving is re-enabled under the trainer sequence context after the base completion
            // has run.
            ChangeSaveBehaviour.Dispatch(
                SaveBehaviour.SaveEnabled,
                SaveBlockingContext.TrainerSequence
            );
        }

        IEnumerable<Person> SelectInQueuePersons()
        {
            // Picks the persons in the club room that are queued and have no TaskGoto. The result
            // is lazy, and the caller turns it into an array once.
            return PersonManager.persons.Values.Where(
                p =>
                    p.roomName == room.Name
                        && p.state == PersonState.InQueue
                        && p.FindTask<TaskGoto>(true) == null
            );
        }

        void CommonFinalizer()
        {
            // Undoes the block rect, HUD lock, camera lock and the stop on room activation made
            // during the sequence.
            Presenter.HideRect();
            Presenter.SetHudState(true);
            Presenter.LockCamera(false);
            RoomManager.AllowRoomsActivation(true);
        }
    }
}
