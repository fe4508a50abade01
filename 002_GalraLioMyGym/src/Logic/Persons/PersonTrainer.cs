/*
 * Models a gym trainer who never uses equipment but coaches visitors, who are converted into
 * trainer clients and held in a fixed array of client slots. Experience and level live in a
 * per-instance ExpLevel whose Updated and LeveledUp events copy the values back into
 * PersonTrainerData and raise game events. The slot count comes from data.clientIds, while the
 * current level decides how many slots are unlocked and which coin bonus applies. Whenever the
 * trainer becomes Idle, gains a client or levels up, TryToStartWork picks the next client in
 * rotation and starts a TaskTrainerWork. SetupClients must run, from OnPostCreate or OnLoaded,
 * before any member that reads the slot array.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using UnityEngine;


namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// Trainer-side counterpart of PersonTrainerClient, with each coached client wrapped in a
    /// TrainingClientLogic slot.
    /// </summary>
    public class PersonTrainer : Person, IPersonTrainerInfo
    {
        [Inject] public IAnalytics Analytics { get; set; }

        /// <summary>
        /// The cast holds for instances built through Instantiate, which only passes objects whose
        /// runtime type is exactly PersonTrainerData.
        /// </summary>
        protected new PersonTrainerData data => (PersonTrainerData) base.data;
        public int                      level => expLevel.Level;

        public override bool isPlayerControllable => CanSetTask;
        public override bool canBeTrainedByPlayer => false;
        /// <summary>
        /// A task can be set only in Idle, ExerciseComplete or Refused, and only when there is no
        /// current task or it is interruptable; isPlayerControllable reuses this rule.
        /// </summary>
        public override bool CanSetTask => (data.state == PersonState.Idle ||
            data.state == PersonState.ExerciseComplete ||
            data.state == PersonState.Refused) &&
            (task == null || task.Interruptable);

        /// <summary>
        /// Even in Idle or InQueue, idle routines stay off while a client is selected (index 0 or
        /// above).
        /// </summary>
        public override bool CanPerformIdleRoutines =>
            (state == PersonState.Idle ||
            state == PersonState.InQueue) &&
            currentTrainingClientIdx < 0;

        public override bool useExtendedIdleAnimation =>
            state != PersonState.InQueue &&
            state != PersonState.None &&
            CanSetTask;

        /// <summary>
        /// The value depends on the selected slot being InProgress; with no selection
        /// currentTrainingClient is null and 11 is returned.
        /// </summary>
        public override int stoppedAvoidanceDelta
        {
            get
            {
                if (currentTrainingClient != null &&
                    currentTrainingClient.state == TrainerClientType.InProgress)
                    return 15; // avoid other people when talking to a client
                return 11;
            }
        }

        public override string spawnRoomZoneName       => trainerSpawnRoomZoneName;
        public override string despawnRoomZoneName     => trainerDespawnRoomZoneName;
        public override string lobbyRoomZoneName       => trainerLobbyRoomZoneName;
        public override string idleZoneName            => trainerWorkZoneName;

        static readonly string trainerSpawnRoomZoneName   = "trainer_spawn";
        static readonly string trainerDespawnRoomZoneName = "trainer_despawn";
        static readonly string trainerLobbyRoomZoneName   = "trainer_lobby";

        /// <summary>
        /// The idle zone is the whole room rather than a named zone like the spawn, despawn and
        /// lobby zones.
        /// </summary>
        static readonly string trainerWorkZoneName = RoomZone.wholeRoom;

        /// <summary>
        /// Static and therefore shared by every trainer; it is built once, from the level table
        /// seen by the first trainer constructed.
        /// </summary>
        private static ExperienceLevels           expLevels;
        private readonly  ExpLevel                expLevel;
        /// <summary>
        /// One slot per entry of data.clientIds; it stays null until SetupClients runs.
        /// </summary>
        private           TrainingClientLogic[]   clients_;

        public string                             expTxt           => GetExpText();
        public float                              expProgress      => GetExpProgress();
        public int                                clientsMax       => GetMaxClients();
        public bool                               hasFreeSlot      => GetFirstFreeSlot() != null;
        public bool                               canLevelUp       => expLevel.CanLevelUp;
        public TrainingClientLogic[]              clients          => clients_;
        public TrainingClientLogic                currentTrainingClient
            {
            get
            {
                if (currentTrainingClientIdx < 0)
                    return null;
                // Reads the slot at the selected index; -1 means no client is selected.
                return clients_[currentTrainingClientIdx];
            }
        }
        /// <summary>
        /// Set by SelectNextTrainingClient, cleared by ResetCurrentTrainingClient, and shifted by
        /// ReorderClientsInSlots when slots are compacted.
        /// </summary>
        private int currentTrainingClientIdx = -1;
        public int                                coinsBonus       => GetCoinsBonus();

        public TrainerUnlockInfo                  nextUnlock       => GetNextUnlock();

        /// <summary>
        /// Adds Refused to the states in which the base class allows selection.
        /// </summary>
        public override bool isSelectable => base.isSelectable || state == PersonState.Refused;

        
        /// <summary>
        /// Seeds ExpLevel with the saved experience, fraction, level and manual level, using the
        /// exp column of trainerLevels as thresholds, then subscribes so every later change flows
        /// back into data.
        /// </summary>
        public PersonTrainer(PersonTrainerData personData) : base(personData)
        {
            var levelsPerUpgrade = DataTables.instance.trainerLevels
                .Select(x => x.exp)
                .ToArray();
            if (expLevels == null)
                expLevels = new ExperienceLevels(levelsPerUpgrade);
            expLevel = new ExpLevel(
                personData.experience, personData.expFract, personData.level, levelsPerUpgrade, false,
                personData.manualLevel);
            expLevel.LeveledUp += ExpLevelOnLeveledUp;
            expLevel.Updated += ExpLevelOnUpdated;
        }

        /// <summary>
        /// Copies all four values back so a save always matches ExpLevel, then broadcasts the new
        /// experience total.
        /// </summary>
        private void ExpLevelOnUpdated()
        {
            (data.experience, data.expFract, data.level, data.manualLevel) =
                expLevel.GetAllWithManual();
            CharacterExperienceUpdatedEvent.Send(this, data.experience);
        }

        /// <summary>
        /// Tasks are reset only when the current state and task allow it, so an uninterruptable
        /// task keeps running through the level-up.
        /// </summary>
        private void ExpLevelOnLeveledUp(int newLevel)
        {
            if (CanSetTask)
            {
                ResetTasks();
            }

            PlayEmoteAnimationEvent.Send(
                this, AnimationSocial.Thumbs_Up, 1, true, null);
            CharacterLevelUpEvent.Send(this, newLevel);
            Analytics.GameEvent(
                "Trainer_level_up",
                new GameEventParam("TrainerId", data.id),
                new GameEventParam("TrainerLevel", newLevel),
                new GameEventParam("PlayerLevel", PlayerProfile.level)
                );

            // A higher level can unlock more slots through GetMaxClients, so work is retried here.
            TryToStartWork();
        }


        /// <summary>
        /// Matches on the exact runtime type, so a subclass of PersonTrainerData yields null.
        /// </summary>
        [UsedImplicitly]
        public static Person Instantiate(PersonData personData, bool strict)
        {
            if (personData.GetType() == typeof(PersonTrainerData))
                return new PersonTrainer(personData as PersonTrainerData);
            return null;
        }


        /// <summary>
        /// Slots must exist before the idle task and the base post-create logic run.
        /// </summary>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            // set default task
            SetupClients();
            SetTask(new TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        /// <summary>
        /// Client slots are rebuilt from the saved ids before the idle task is set.
        /// </summary>
        public override void OnLoaded()
        {
            SetupClients();
            if (state == PersonState.Refused)
            {
                // Attaching here mirrors OnStateChanged, which attaches on entering Refused; both
                // OnStateChanged and Destroy detach it once the state leaves Refused.
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;
                ChangeState(PersonState.Idle);
            }

            SetTask(new TaskIdle());
        }

        /// <summary>
        /// Runs after the base post-load so the restored clients' quest data can be checked against
        /// this trainer's level.
        /// </summary>
        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            // Do we have an assigned visitor above our level?
            foreach (var client in clients
                .Where(c => c.assigned)
                .Select(c => c.client)
                .ToArray())
            {
                // Claimed quests are skipped. For example, a client with an unclaimed quest
                // requiring level 4 under a level-3 trainer gets a kick request.
                if (client.visitorQuest != null &&
                    !client.visitorQuest.Claimed &&
                    client.visitorQuest.TrainerLevel > level)
                {
                    Debug.LogWarningFormat(
                        "Assigned client ({0}) has level requirement ({1}) higher " +
                        "than our level ({2}), trying to kick it!",
                        client.id, client.visitorQuest.TrainerLevel, level);
                    client.KickRequest();
                }
            }

            TryToStartWork();
        }

        public override PersonData Destroy(bool gameEnd = false)
        {
            // The equipment handler is attached only while Refused, so it is detached only in that
            // state.
            if (state == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            }

            return base.Destroy(gameEnd);
        }

        /// <summary>
        /// Trainers always refuse a kick request.
        /// </summary>
        public override bool KickRequest()
        {
            return false;
        }


        /// <summary>
        /// A trainer never uses equipment itself, so every CanUseEquipment and TryToUseEquipment
        /// overload returns false.
        /// </summary>
        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            return false;
        }

        public override bool CanUseEquipment(Equipment equipment)
        {
            return false;
        }

        public override bool TryToUseEquipment(
            Equipment equipment, Exercise exercise, ExerciseInitiator initiator,
            TimeSpan? customDuration = null,
            MovementSettings customMovementSettings = null)
        {
            return false;
        }

        /// <summary>
        /// The base handler runs first, then the equipment subscription is kept attached exactly
        /// while the state is Refused.
        /// </summary>
        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            if (oldState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event -= OnEquipmentStateChangedEvent;
            }
            
            if (newState != PersonState.Idle)
            {
                // Any state other than Idle deselects the trainer.
                PersonManager.DeselectCharacterIfSelectedRequest(id);
            }
            if (newState == PersonState.Idle)
            {
                // Before the game has started, entering Idle does nothing more.
                if (Game.HasStarted)
                {
                    TryToStartWork();
                }
            }
            else if (newState == PersonState.Refused)
            {
                EquipmentStateChangedEvent.Event += OnEquipmentStateChangedEvent;
            }
        }

        public void AddExp(int exp)
        {
            // Zero or negative amounts are ignored.
            if (exp <= 0)
                return;
            expLevel.AddExp(exp, true);
        }

        public void LevelUp()
        {
            if (!canLevelUp)
                return;
            // Runs only when canLevelUp is true; the ExpLevel events then sync data and raise the
            // level-up handling.
            expLevel.LevelUpManually();
        }

        public bool CanAssignVisitor(PersonVisitor visitor)
        {
            // The visitor must be exactly a PersonVisitor, able to take a task and holding a
            // quest. For example, a quest with TrainerLevel 3 is rejected by a level-2 trainer.
            if (visitor != null &&
                visitor.GetType() == typeof(PersonVisitor) &&
                visitor.CanSetTask &&
                visitor.visitorQuest != null &&
                visitor.visitorQuest.TrainerLevel <= level)
                return true;
            return false;
        }

        /// <summary>
        /// Checks the visitor, takes the first Empty slot, converts the visitor through
        /// PersonManager, stores the result and saves on this frame. It returns null both when the
        /// visitor is rejected and when no slot is free.
        /// </summary>
        public PersonTrainerClient AssignClient(Person client)
        {
            var visitor = client as PersonVisitor;
            if (CanAssignVisitor(visitor))
            {
                var client_slot = GetFirstFreeSlot();
                if (client_slot != null)
                {
                    var trainer = PersonManager.BecameTrainerClient(visitor, client.roomType);
                    visitor = null;
                    client_slot.client = trainer;

                    // The new client may be the only one waiting, so work is retried at once.
                    TryToStartWork();

                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    return trainer;
                }
                Debug.LogError("Cannot assign client: no free slots.");
                }
            else
            {
                Debug.LogWarningFormat("Client is not a visitor or in wrong state. Type: {0}, state: {1}.", client.GetType().Name, client.state);
                }
            return null;
            }

        /// <summary>
        /// The trainer goes Idle before the search, so the state changes even when the client is
        /// not in any slot.
        /// </summary>
        public bool UnassignClient(PersonTrainerClient client)
            {
            ChangeState(PersonState.Idle);
            foreach (var client_slot in clients_)
            {
                if (client_slot.client != null && client_slot.client == client)
                    {
                    client_slot.client = null;

                    // Closes the gap so the assigned clients stay packed at the front of the
                    // array.
                    ReorderClientsInSlots();

                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    return true;
                }
                }
            return false;
            }


        public void ResetCurrentTrainingClient()
            {
            currentTrainingClientIdx = -1;
        }

        /// <summary>
        /// Searches round-robin from the slot after the current one. With 3 slots and current 1,
        /// the order is 2, 0, 1. Only InProgress slots count. A client ready for a task with an
        /// incomplete quest wins at once; otherwise the first client found already training is
        /// chosen, and false means nobody is selected.
        /// </summary>
        public bool SelectNextTrainingClient()
        {
            var start_idx = currentTrainingClientIdx + 1;
            // The selection is cleared first, so a failed search leaves -1.
            currentTrainingClientIdx = -1;
            var first_clientswaiting_slot_idx = -1;
            for (var i = 0; i < clients_.Length; i++)
            {
                var client_slot_idx = (i + start_idx) % clients_.Length;
                var client_slot = clients_[client_slot_idx];
                if (client_slot.state == TrainerClientType.InProgress)
                {
                    var client = client_slot.client;
                    if (client.isTraining && first_clientswaiting_slot_idx < 0)
                    {
                        first_clientswaiting_slot_idx = client_slot_idx;
                    }
                    else if (client.CanSetTask &&
                             client.visitorQuest != null &&
                             !client.visitorQuest.Completed)
                    {
                        currentTrainingClientIdx = client_slot_idx;
                        return true;
                    }
                }
            }
            if (currentTrainingClientIdx < 0)
                currentTrainingClientIdx = first_clientswaiting_slot_idx;
            return currentTrainingClientIdx >= 0;
        }

        public bool IsTrainingClient(int id)
        {
            // InvalidId never counts as a client, even though cleared slots store it in clientIds.
            if (PersonData.InvalidId == id)
                return false;
            return data.clientIds.Contains(id);
        }

        public bool IsTrainingClient(Person person)
        {
            return data.clientIds.Contains(person.id);
        }

        public void SetClientsFollow(bool enabled, MovementSettings movementSettings = null)
        {
            // Following the trainer's own id enables following, and InvalidId disables it.
            var id_param = enabled ? id : PersonData.InvalidId;
            foreach (var client_slot in clients_)
            {
                if (client_slot.assigned)
                {
                    client_slot.client.Follow(id_param, movementSettings);
                }
            }
        }

        public void FailedToTrainAnyClient()
        {
            // Without an InProgress client the trainer keeps its current state.
            if (clients.Any(c => c.state == TrainerClientType.InProgress))
            { // someone is waiting for us?
                // then we have failed
                ChangeState(PersonState.Refused);
            }
        }


        /// <summary>
        /// Attached only while Refused. When equipment becomes available and usable and some
        /// assigned, unfinished client can use it, the trainer returns to Idle, the state in which
        /// OnStateChanged calls TryToStartWork.
        /// </summary>
        private void OnEquipmentStateChangedEvent(Equipment equipment,
            EquipmentState oldState, EquipmentState newState)
        {
            if (newState == EquipmentState.Available &&
                equipment.isUsable &&
                CanSetTask &&
                clients.Any(c => c.assigned && !c.completed && c.client.CanUseEquipment(equipment)))
            {
                ChangeState(PersonState.Idle);
            }
        }

        private void TryToStartWork()
        {
            // From any other state this only switches to Idle and returns; the actual start
            // happens on a later call.
            if (state != PersonState.Idle)
            {
                ChangeState(PersonState.Idle);
                return;
            }

            // A second TaskTrainerWork is never added while one is found.
            if (FindTask<TaskTrainerWork>(true) == null)
            {
                if (CanSetTask && SelectNextTrainingClient())
                {
                    SetTask(new TaskTrainerWork());
                }
            }
        }

        private bool CanLevelUp()
        {
            var current_level = level;
            var next_level    = expLevels.GetLevelByTable(data.experience);
            if (next_level == -1)
                next_level = expLevels.LevelUpsData.Length;
            return next_level > current_level;
        }

        /// <summary>
        /// Row index is level minus one: level 1 reads row 0. An index outside the table logs an
        /// error and yields 0.
        /// </summary>
        private int GetCoinsBonus()
        {
            var levels = DataTables.instance.trainerLevels;
            var idx = level - 1;
            if (idx >= 0 && idx < levels.Length)
                return levels[idx].coinsBonus;
            else
                Debug.LogError("GetCoinsBonus wrong level index " + idx);
            return 0;
        }

        private TrainingClientLogic GetFirstFreeSlot()
        {
            return clients_.FirstOrDefault(x => x.state == TrainerClientType.Empty);
        }

        /// <summary>
        /// Returns the 1-based level of the first row whose client count exceeds the slot index.
        /// With counts 1, 2, 2, 3: slot 0 needs level 1, slot 1 needs level 2, and slot 2 needs
        /// level 4. If no row qualifies, it returns 1.
        /// </summary>
        private int GetUnlockLevelForClientSlot(int idx)
        {
            var levels = DataTables.instance.trainerLevels;
            for (int i = 0; i < levels.Length; i++)
            {
                var requirement = levels[i].clients;
                if (requirement > idx)
                    return i + 1;
            }

            return 1;
        }

        private bool IsObjectiveLocked(int idx)
        {
            // A slot is locked when its 1-based position exceeds the current maximum; with a
            // maximum of 2, slot index 2 is locked.
            return idx + 1 > GetMaxClients();
        }

        private int GetMaxClients()
        {
            var levels = DataTables.instance.trainerLevels;
            var idx = level - 1;
            // Levels past the end of the table use the last row's client count.
            if (idx < levels.Length)
                return levels[idx].clients;

            // set number of clients on max level
            return levels[levels.Length - 1].clients;
        }

        /// <summary>
        /// Each saved id becomes a slot. A client is restored only if it exists, is neither
        /// Sentenced nor Leaving, and is in this trainer's room.
        /// </summary>
        private void SetupClients()
        {
            clients_ = new TrainingClientLogic[data.clientIds.Length];
            for (int i = 0; i < clients_.Length; i++)
            {
                Person client = null;
                var client_id = data.clientIds[i];
                if (client_id != PersonData.InvalidId)
                    PersonManager.persons.TryGetValue(client_id, out client);
                if (client != null &&
                    client.state != PersonState.Sentenced &&
                    client.state != PersonState.Leaving &&
                    client.roomName == roomName)
                {
                    // Restore assigned client state
                    clients_[i] = new TrainingClientLogic(
                        data, i, client as PersonTrainerClient, IsObjectiveLocked,
                        GetUnlockLevelForClientSlot(i));
                }
                else
                {
                    // Client is not there
                    clients_[i] = new TrainingClientLogic(
                        data, i, null, IsObjectiveLocked,
                        GetUnlockLevelForClientSlot(i));;
                    // Clearing the id keeps IsTrainingClient and later saves consistent with the
                    // empty slot.
                    data.clientIds[i] = PersonData.InvalidId;
                }
            }
        }

        private string GetExpText()
        {
            // While a level-up is pending, the text shows the threshold over itself, matching
            // expProgress at 1.
            if (canLevelUp)
            {
                var exp = expLevels.GetExpThreshold(level).ToString();
                return $"{exp}/{exp}";
            }
            else
                return expLevels.GetExpRatioStr(data.experience, level);
        }

        private float GetExpProgress()
        {
            if (canLevelUp)
                return 1.0f;
            else
                return (float) expLevels.GetExpRatio(data.experience, level);
        }

        /// <summary>
        /// One forward pass moves each gap one slot toward the end by pulling the next slot's
        /// client into it. For example, slots A, empty, C with current 2 become A, C, empty with
        /// current 1. If the current index pointed at the emptied slot, it becomes -1.
        /// </summary>
        private void ReorderClientsInSlots()
        {
            for (int i = 0; i < clients_.Length; i++)
            {
                if (clients_[i].assigned == false)
                {
                    if (currentTrainingClientIdx == i)
                        currentTrainingClientIdx = -1;
                    if (i + 1 < clients_.Length)
                    {
                        if (currentTrainingClientIdx == i + 1)
                            currentTrainingClientIdx--;
                        if (clients_[i + 1].assigned)
                        {
                            clients_[i].client = clients_[i + 1].client;
                            clients_[i + 1].client = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text and icon describing the next unlock, built by GetNextUnlock.
        /// </summary>
        public class TrainerUnlockInfo
        {
            public string text;
            public Sprite sprite;
        }

        /// <summary>
        /// At or beyond the table length, the max-level text is returned. Otherwise the current row
        /// (level minus one) is compared with the next row, and the first gain found is reported:
        /// more clients, then a higher coin bonus, then the first estate type whose trainer
        /// requirement equals the next level.
        /// </summary>
        private TrainerUnlockInfo GetNextUnlock()
        {
            var levels = DataTables.instance.trainerLevels;
            var result = new TrainerUnlockInfo();
            if (level >= levels.Length)
            {
                result.sprite = SingletonResource<GUICollections>.instance.rankAchievementIconList.items[1].sprite;
                result.text = Loc.Get("TrainerMaxLevelReached");
                return result;
            }

            var currentLevel = levels[level - 1];
            var nextLevel = levels[level];
            if (currentLevel.clients < nextLevel.clients)
            {
                result.sprite = SingletonResource<GUICollections>.instance.commonIcons.array[6]; //person
                // For example, going from 2 to 3 clients yields the localized new-max-clients text
                // followed by 3.
                result.text = Loc.Get("TrainerNewMaxClients") + " " + nextLevel.clients;
            }
            else if (currentLevel.coinsBonus < nextLevel.coinsBonus)
            {
                result.sprite = SingletonResource<GUICollections>.instance.rankAchievementIconList.items[2].sprite; //coin
                result.text = $"{Loc.Get("TrainerNewCoinsBonus")} {nextLevel.coinsBonus}%";
            }
            else
            {
                var newEstates = DataTables.instance.estateTypes
                        .Select(o => o.Value)
                        .Where(o => o.trainerLevelRequirement == level + 1)
                        .ToList();
                if (newEstates.Count > 0)
                {
                    var estate = newEstates.First();
                    result.sprite =
                        Resources.Load<Sprite>($"Content/Equipments/{estate.locNameId}"); // icon
                    result.text =
                        $"{Loc.Get("TrainerNewEquipment")} {Loc.Get(estate.locNameId)}";
                }
                else
                    result.text = "TrainerMaxLevel";
            }

            return result;
        }
    }
}
