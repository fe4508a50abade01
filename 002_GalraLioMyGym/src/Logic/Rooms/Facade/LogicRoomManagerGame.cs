/*
 * Game variant of the room manager. It runs one coroutine per room that fills the queue and moves
 * people from the queue into the room, and it batches expand-availability notifications to at most
 * one per frame. Queue filling starts when the game starts, or at a later level-up while the
 * player is below level 3 with tutorials enabled. Rooms with both auto-fill limits at zero instead
 * start their job when a person first asks for a queue zone. When a room finishes expanding or
 * unlocking, this class logs analytics, schedules a save, sends size events and updates the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using Time = GalraLio.Time;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    public class LogicRoomManagerGame : LogicRoomManagerBase
    {
        [SerializeField]
        protected float queueUpdateRate = 2f;
        /// <summary>
        /// Names of rooms whose fill job has started. This class only adds to the list, so each
        /// room gets at most one job.
        /// </summary>
        protected List<string> runningQueues = new List<string>(initialRoomDataCapacity);

        /// <summary>
        /// Handle of the pending notification coroutine. Non-null means a notification is already
        /// scheduled for the next frame.
        /// </summary>
        protected IEnumerator roomsExpandAvailabilityUpdatedJob;


        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }
        [Inject]
        public LogicTutorial Tutorial { get; set; }

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        /// <summary>
        /// Every handler added here must be removed in Unsubscribe, or it stays attached to the
        /// static events.
        /// </summary>
        protected override void Subscribe(IPresentationClub presentationClub)
        {
            base.Subscribe(presentationClub);
            Events.RoomSizeUpdatedEvent.Event += OnRoomSizeUpdated;
            LevelUpEvent.Event += OnLevelUp;
            PlayerProfileUpdatedEvent.Event += OnPlayerProfileUpdatedEvent;
        }

        protected override void Unsubscribe(IPresentationClub presentationClub)
        {
            base.Unsubscribe(presentationClub);
            Events.RoomSizeUpdatedEvent.Event -= OnRoomSizeUpdated;
            LevelUpEvent.Event -= OnLevelUp;
            PlayerProfileUpdatedEvent.Event -= OnPlayerProfileUpdatedEvent;
        }

        protected override void PreStart()
        {
            base.PreStart();
        }

        /// <summary>
        /// Stops a pending notification job so it does not fire after cleanup.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            if (roomsExpandAvailabilityUpdatedJob != null)
            {
                Coroutiner.StopCoroutine(roomsExpandAvailabilityUpdatedJob);
                roomsExpandAvailabilityUpdatedJob = null;
            }
        }

        /// <summary>
        /// Accepts slot indexes below the queue size computed without the auto-fill limit, and
        /// names the zone queue_&lt;index&gt;. run is true for slots below queueRunThreshold: with
        /// a threshold of 2, indexes 0 and 1 get true and index 2 gets false. For rooms with both
        /// auto-fill limits at zero, the first accepted request starts the room's fill job. A null
        /// person, an unknown room or an index out of range returns false with empty outputs.
        /// </summary>
        public override bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
        {
            if (person != null && Rooms.TryGetValue(person.roomName, out var room))
            {
                var rsdi = room.SetupData;
                if (queueIndex < GetRoomCurrentQueueMaxPlaces(rsdi, false))
                {
                    queueZoneName = queueZoneNamePrefix + queueIndex;
                    run = queueIndex < rsdi.queueRunThreshold;

                    if (rsdi.autoFillUpQueueLimit == 0 && rsdi.autoFillUpRoomLimit == 0)
                    {
                        if (!runningQueues.Contains(room.Name))
                        {
                            runningQueues.Add(room.Name);
                            Coroutiner.StartCoroutine(QueueFillAndEntranceJob(room));
                        }
                    }

                    return true;
                }
            }

            queueZoneName = null;
            run = false;
            return false;
        }

        /// <summary>
        /// After Reception is activated, also queues an expand-availability notification.
        /// </summary>
        protected override void RoomsPostInit()
        {
            base.RoomsPostInit();
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// Base call creates the rooms first, so only rooms present after it get the expand
        /// handler.
        /// </summary>
        protected override void BindRoomsData()
        {
            base.BindRoomsData();
            foreach (var room in Rooms.Values)
            {
                room.OnExpandOrUnlockComplete += OnExpandOrUnlockCompleteEvent;
            }
        }

        /// <summary>
        /// Order matters: analytics and save come first, then the static size event (which may
        /// create a sportsman), the view size update, the unlock event and finally the batched
        /// availability notification.
        /// </summary>
        private void OnExpandOrUnlockCompleteEvent(Room room)
        {
            Analytics.GameEvent(room.Name + "Expand",
                                       new GameEventParam("Level", PlayerProfile.level),
                                       new GameEventParam("Expand level", room.ExpandLevel));

            if (room.Type == RoomType.SportClub)
            {
                Analytics.GameEvent("Unlock " + room.Name,
                                           new GameEventParam("Level", PlayerProfile.level));
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            Events.RoomSizeUpdatedEvent.Send(room);
            epm.SetSize(room.Name, room.ExpandLevel, room.CurrentSize, room.Blocks, true);
            SendOnRoomUnlockCompleteEvent(room.Type);
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// When SportClub reaches expand level 1, creates one sportsman with a 50/50 random gender
        /// and saves on this frame.
        /// </summary>
        private void OnRoomSizeUpdated(Room room)
        {
            if (room.Type == RoomType.SportClub && room.ExpandLevel == 1)
            {
                for (var i = 0; i < 1; i++)
                {
                    LogicSportsmen.CreateSportsman(SportsmanType.Sportsman_0, UnityEngine.Random.value < 0.5f ? PersonAppearance.Gender.Male : PersonAppearance.Gender.Female,
                        new SpendingInfo(TransactionSubject.JuiceBar, UpgradeEventPlaceProducer.FromRoom(room.Name)));
                }
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }


        private void OnLevelUp(int level)
        {
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            ScheduleRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// Several calls within one frame start only one coroutine, because the handle stays set
        /// until the job has sent the event.
        /// </summary>
        private void ScheduleRoomsExpandAvailabilityUpdatedEvent()
        {
            if (roomsExpandAvailabilityUpdatedJob == null)
            {
                roomsExpandAvailabilityUpdatedJob = SendRoomsExpandAvailabilityUpdatedEventJob();
                Coroutiner.StartCoroutine(roomsExpandAvailabilityUpdatedJob);
            }
        }

        private IEnumerator SendRoomsExpandAvailabilityUpdatedEventJob()
        {
            // Yielding a plain value makes Unity resume on the next frame, which collects that
            // frame's requests into one event.
            yield return 0;
            SendOnRoomsExpandAvailabilityUpdatedEvent();
            roomsExpandAvailabilityUpdatedJob = null;
        }

        /// <summary>
        /// Removing the handler before adding it keeps it subscribed once, even if the game starts
        /// more than once.
        /// </summary>
        public override void OnGameStarted(GameStartedData startedData)
        {
            base.OnGameStarted(startedData);
            if (QueuesFillingIsLock)
            {
                LevelUpEvent.Event -= AutoUnlockQueuesFilling;
                LevelUpEvent.Event += AutoUnlockQueuesFilling;
            }
            else
            {
                StartQueuesFilling();
            }
        }

        /// <summary>
        /// Filling stays locked below level 3 only while tutorials are enabled.
        /// </summary>
        private bool QueuesFillingIsLock => PlayerProfile.level < 3 && Tutorial.TutorialsEnabled;

        /// <summary>
        /// Unsubscribes itself once the lock clears, so filling starts only once through this path.
        /// </summary>
        private void AutoUnlockQueuesFilling(int level)
        {
            if (QueuesFillingIsLock)
                return;

            LevelUpEvent.Event -= AutoUnlockQueuesFilling;
            StartQueuesFilling();
        }

        /// <summary>
        /// Covers rooms with a positive auto-fill limit. Rooms with both limits at zero are started
        /// from GetPersonQueueCandidateZoneName instead.
        /// </summary>
        public override void StartQueuesFilling()
        {
            foreach (var room in Rooms.Values)
            {
                var rsdi = room.SetupData;
                if (rsdi.autoFillUpQueueLimit > 0 || rsdi.autoFillUpRoomLimit > 0)
                {
                    if (!runningQueues.Contains(room.Name))
                    {
                        runningQueues.Add(room.Name);
                        Coroutiner.StartCoroutine(QueueFillAndEntranceJob(room));
                    }
                }
            }
        }

        /// <summary>
        /// Waits one frame and compacts the queue, then waits delayQueueStart seconds, or one more
        /// frame. After that, on every queueUpdateRate tick it does one action. If the first queued
        /// person exists and the room needs someone, that person enters. Otherwise, unless tutorial
        /// blocking applies, it spawns straight into the room for auto-fill or adds one person to
        /// the queue when a slot is free. The loop never exits by itself.
        /// </summary>
        private IEnumerator QueueFillAndEntranceJob(Room room)
        {
            float lastSpawnTime = -1f;

            yield return null;
            UpdateQueue(room);

            var rsdi = room.SetupData;
            if (rsdi.delayQueueStart > 0f)
            {
                yield return new WaitForSeconds(rsdi.delayQueueStart);
            }
            else
            {
                yield return null;
            }

            while (true)
            {
                var personInFirstPlaceOfQueue = room.FirstPersonInQueue;
                if (personInFirstPlaceOfQueue != null &&
                    room.NeedsPerson())
                {
                    personInFirstPlaceOfQueue.EnterRoom(Person.EntranceMode.ImmediateEntranceFast);
                    // Moves the remaining queued people up one zone each, since the front person
                    // left.
                    UpdateQueue(room);
                }
                else
                {
                    if (!rsdi.noSpawnWhenTutorialRunning || !Tutorial.IsAnyTutorialRunning)
                    {
                        //autofill logic
                        if (room.NeedsPersonAutoFillUp())
                        {
                            room.Spawn(Person.EntranceMode.ImmediateEntranceFast);
                        }
                        else
                        {
                            var numberOfPersonsInQueue = room.NumberOfPersonsInQueue;
                            var queueMaxPlaces = GetRoomCurrentQueueMaxPlaces(rsdi, true);
                            if (numberOfPersonsInQueue < queueMaxPlaces)
                            {
                                // Spawns unconditionally for the first spawn, an empty queue, or
                                // below adaptiveSpawnRateStartLevel. Otherwise the chance is
                                // seconds since the last spawn × per-second rate × free slots.
                                // With 6 per minute and 2 free slots, 2 s since the last spawn
                                // gives 2 × 0.1 × 2 = 0.4, about a 40% chance.
                                if (lastSpawnTime < 0 ||
                                    numberOfPersonsInQueue == 0 ||
                                    PlayerProfile.level < rsdi.adaptiveSpawnRateStartLevel ||
                                    UnityEngine.Random.value < (Time.time - lastSpawnTime) * (rsdi.queueSpawnChancePerFreeSlotPerMinute / 60f) * (queueMaxPlaces - numberOfPersonsInQueue))
                                {
                                    lastSpawnTime = Time.time;
                                    room.Spawn(Person.EntranceMode.GoToQueue);
                                }
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(queueUpdateRate);
            }
        }

        /// <summary>
        /// Reassigns queue zones in spawn order, earliest to queue_0, closing any gaps left by
        /// people who entered or left.
        /// </summary>
        private void UpdateQueue(Room room)
        {
            var personToUpdate = PersonManager.persons.Values.Where(x => x.state == PersonState.InQueue && x.roomName == room.Name).OrderBy(x => x.spawnTime);
            var currentQueueIndex = 0;

            foreach (var person in personToUpdate)
            {
                var currentZoneToMove = queueZoneNamePrefix + currentQueueIndex;
                person.MoveInQueue(currentZoneToMove);
                currentQueueIndex++;
            }
        }
    }
}
