/*
 * Keeps the club's rooms in a dictionary keyed by setup name, builds them from setup data and
 * saves, tracks the active room, and answers queue size and zone questions for persons. Loading
 * goes through IPersistent: OnPreLoad creates an empty dictionary, Deserialize prepares each saved
 * room, then OnLoaded or OnLoadSkipped runs BindRoomsData and RoomsPostInit, which leaves
 * Reception active. Activation changes fire both the static Events and the instance events, and
 * AllowRoomsActivation(false) blocks them. The demo subclass adds nothing, while
 * LogicRoomManagerGame adds queue filling and expand handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades.Interfaces;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// Keeps the base behaviour unchanged, so it never fills queues and
    /// GetPersonQueueCandidateZoneName always returns false.
    /// </summary>
    public class LogicRoomManagerDemo : LogicRoomManagerBase
    {
    }

    /// <summary>
    /// Rooms is null until OnPreLoad runs, and most members read it without a null check, so they
    /// must not be called before loading starts.
    /// </summary>
    public abstract class LogicRoomManagerBase : LogicComponent<IPresentationClub, IRoomManager>, IRoomManager, IPersistent<RoomsSaveModel>
    {
        /// <summary>
        /// Starting capacity for per-room collections, such as runningQueues in the game subclass.
        /// </summary>
        protected static readonly int initialRoomDataCapacity = 8;
        /// <summary>
        /// Queue zone names are this prefix plus a zero-based slot index, so slot 0 is queue_0 and
        /// slot 1 is queue_1. Zone counts are also looked up by this prefix.
        /// </summary>
        protected static readonly string queueZoneNamePrefix = "queue_";

        /// <summary>
        /// While false, ActivateRoom and DeactivateRoomRequest return without changing the active
        /// room or firing any event.
        /// </summary>
        protected bool allowRoomsActivation = true;

        /// <summary>
        /// Seconds between passerby spawn checks, passed to the passerby room together with the
        /// warmup rate below.
        /// </summary>
        [SerializeField]
        protected float passerbySpawnCheckRate = 5;

        [SerializeField]
        protected float passerbySpawnWarmupCheckRate = 0.5f;

        protected Room _activeRoom;

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public JuiceBar.Facade.LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        public event RoomDeactivatedEvent onRoomDeactivatedEvent;
        public event RoomActivatedEvent onRoomActivatedEvent;
        public event RoomsExpandAvailabilityUpdatedEvent onRoomsExpandAvailabilityUpdatedEvent;

        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        [Inject]
        public IRoomFactory RoomFactory { get; set; }

        /// <summary>
        /// Creates RoomCapacity and injects its dependencies before the game starts. Deserialize
        /// replaces it with a fresh instance once saved rooms exist.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();
            RoomCapacity = new RoomCapacity(this);
            Binder.injector.Inject(RoomCapacity);
        }

        public Priority LoadPriority => Priority.Simple;
        public Room ActiveRoom => _activeRoom;
        public RoomCapacity RoomCapacity { get; private set; }

        /// <summary>
        /// Returns the first room of type T, or a new NullRoom when none matches, never null.
        /// </summary>
        public Room Get<T>() where T : Room
            => Rooms.Values.FirstOrDefault(logic => logic is T) ?? new NullRoom();

        /// <summary>
        /// Like Get&lt;T&gt;, this falls back to a new NullRoom when no room has the requested
        /// type.
        /// </summary>
        public Room Get(RoomType type) => Rooms.Values.FirstOrDefault(logic => logic.Type == type) ?? new NullRoom();
        public IRoomView GetView(RoomType type) => epm.GetRoom(type);

        private ISkipSettings cachedUnlockOrExpandSkipSettings;
        /// <summary>
        /// Built once on first read from the balance data, then cached.
        /// </summary>
        public ISkipSettings UnlockOrExpandSkipSettings
        {
            get
            {
                if (cachedUnlockOrExpandSkipSettings == null)
                    cachedUnlockOrExpandSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Rooms.unlockOrExpandSkipSettings);

                return cachedUnlockOrExpandSkipSettings;
            }
        }

        public IEnumerable<Room> AllRooms => Rooms.Values;

        /// <summary>
        /// Before OnPreLoad has created Rooms, this answers from the setup list instead. Either way
        /// it returns null when no entry has that type.
        /// </summary>
        public string GetRoomNameOfType(RoomType roomType)
        {
            if (Rooms != null)
            {
                return Rooms.Where(pair => pair.Value.Type == roomType).Select(pair => pair.Key).FirstOrDefault();
            }
            return epm.RoomsSetupDataInfo.Where(rsdi => rsdi.roomType == roomType).Select(rsdi => rsdi.name).FirstOrDefault();
        }

        /// <summary>
        /// Because Get falls back to NullRoom, an unknown type sends the NullRoom's Name as the
        /// transition target.
        /// </summary>
        public void TryTransitTo(RoomType roomName)
        {
            epm.TransitionToRoomRequest(Get(roomName).Name, null);
        }

        /// <summary>
        /// Only the room that is currently active can be deactivated. All checks run before
        /// _activeRoom is cleared, so a refused request fires nothing. The static event is sent
        /// before the instance event.
        /// </summary>
        public void DeactivateRoomRequest(RoomType roomName)
        {
            if (_activeRoom == null || roomName != this._activeRoom.Type)
                return;

            if (!allowRoomsActivation)
                return;

            _activeRoom = null;

            Events.RoomDeactivatedEvent.Send(roomName);
            onRoomDeactivatedEvent?.Invoke(roomName);
        }

        /// <summary>
        /// Does nothing when the room is already active, activation is blocked, or the room is not
        /// unlocked (ExpandLevel 0 or below). _activeRoom is switched before any event fires, and
        /// the old room's deactivation events go out before the new room's activation events. The
        /// static activation event carries the room name, while the instance event carries the
        /// type.
        /// </summary>
        public void ActivateRoom(RoomType type)
        {
            var room = Get(type);
            if (room == null)
                return;

            if (_activeRoom == room)
                return;

            if (!allowRoomsActivation)
                return;

            if (room.ExpandLevel <= 0)
                return;

            var oldRoom = _activeRoom;
            _activeRoom = room;

            if (oldRoom != null)
            {
                Events.RoomDeactivatedEvent.Send(oldRoom.Type);
                onRoomDeactivatedEvent?.Invoke(oldRoom.Type);
            }

            Events.RoomActivatedEvent.Send(room.Name);
            onRoomActivatedEvent?.Invoke(room.Type);
        }

        public void AllowRoomsActivation(bool allow)
        {
            allowRoomsActivation = allow;
        }

        /// <summary>
        /// Returns -1 for a room name not in Rooms, which keeps it apart from a known room that has
        /// zero zones.
        /// </summary>
        public int GetRoomZonesCount(string roomName, string zoneNamePrefix)
        {
            if (Rooms.ContainsKey(roomName))
            {
                return epm.GetRoomZonesCount(roomName, zoneNamePrefix);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Base version never places a person in a queue and leaves both outputs empty.
        /// </summary>
        public virtual bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run)
        {
            queueZoneName = null;
            run = false;
            return false;
        }

        /// <summary>
        /// An unknown room name counts as an empty queue.
        /// </summary>
        public virtual int GetNumberOfPersonsInQueue(string roomName)
        {
            if (!Rooms.TryGetValue(roomName, out var room))
                return 0;

            return room.NumberOfPersonsInQueue;
        }

        public virtual int GetRoomCurrentQueueMaxPlaces(string roomName, bool autoFillLimit = true)
        {
            if (!Rooms.TryGetValue(roomName, out var room))
                return 0;

            return GetRoomCurrentQueueMaxPlaces(room.SetupData, autoFillLimit);
        }

        /// <summary>
        /// Queue size is the smallest of three values: the queue zone count; the visitor quest
        /// count (Reception) or the juice bar's max clients (JuiceBar); and autoFillUpQueueLimit
        /// when autoFillLimit is true. For example, a Reception with 5 zones, 3 quests and a limit
        /// of 2 gives 2, or 3 with autoFillLimit false. A zone count of 0 or -1, or any other room
        /// type, gives 0.
        /// </summary>
        protected int GetRoomCurrentQueueMaxPlaces(IRoomSetupDataInfo rsdi, bool autoFillLimit)
        {
            switch (rsdi.roomType)
            {
                case RoomType.Reception:
                    var receptionZonesCount = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
                    return receptionZonesCount <= 0 ? 0 : Math.Max(0, Math.Min(
                            autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue,
                            Math.Min(receptionZonesCount, LogicQuests.visitorQuests.Quests.Count)));

                case RoomType.JuiceBar:
                    var juiceBarZonesCount = GetRoomZonesCount(rsdi.name, queueZoneNamePrefix);
                    return juiceBarZonesCount <= 0 ? 0 : Math.Max(0, Math.Min(
                            autoFillLimit ? rsdi.autoFillUpQueueLimit : int.MaxValue,
                            Math.Min(juiceBarZonesCount, LogicJuiceBar.GetMaxClientsCount())));

                default:
                    return 0;
            }
        }

        public virtual int GetQueueIndex(Person person)
        {
            if (!Rooms.TryGetValue(person.roomName, out var room))
                return -1;

            return room.GetQueueIndex(person);
        }

        /// <summary>
        /// Clearing _activeRoom first makes sure ActivateRoom does not skip Reception as already
        /// active, and means no deactivation event fires for the previous room.
        /// </summary>
        protected virtual void RoomsPostInit()
        {
            _activeRoom = null;
            ActivateRoom(RoomType.Reception);
        }

        protected void SendOnRoomsExpandAvailabilityUpdatedEvent()
        {
            onRoomsExpandAvailabilityUpdatedEvent?.Invoke();
        }
#pragma warning disable 0067
        /// <summary>
        /// Raised through SendOnRoomUnlockCompleteEvent with the type of the room whose unlock
        /// finished.
        /// </summary>
        public event Action<RoomType> OnRoomUnlockComplete;
#pragma warning restore 0067
        protected void SendOnRoomUnlockCompleteEvent(RoomType type)
        {
            OnRoomUnlockComplete?.Invoke(type);
        }

        /// <summary>
        /// Creates the room from the setup entry of that type (First throws if there is none),
        /// injects it, and registers it under the setup name before the await, so the room is in
        /// Rooms as soon as this returns. Because the method is async void, callers may continue
        /// before Prepare finishes. For BlockGrid rooms, a saved size that differs from the setup
        /// maximum is overwritten with the maximum.
        /// </summary>
        private async void PrepareRooom(RoomType type, RoomData data)
        {
            var setup = epm.RoomsSetupDataInfo.First(info => info.roomType == type);
            var roomLogic = RoomFactory.CreateRoom(setup, data);
            Binder.injector.Inject(roomLogic);
            Rooms.Add(setup.name, roomLogic);

            if (data != null && setup.roomExpandMode == RoomExpandMode.BlockGrid && data.currentSize != setup.maxSizeInCells)
            {
                // This hack is used when we changes size of grid from editor
                data.currentSize = setup.maxSizeInCells;
            }
            await roomLogic.Prepare();
            // Runs only after Prepare completes, so the view receives the prepared level, size and
            // blocks.
            epm.SetSize(type.ToString(), roomLogic.ExpandLevel, roomLogic.CurrentSize, roomLogic.Blocks);
            SendOnRoomsExpandAvailabilityUpdatedEvent();
        }

        /// <summary>
        /// Prepares a fresh room for each setup entry whose type string is not already a key; keys
        /// are setup names, which this check compares against. It then points _activeRoom at the
        /// first setup entry's room. An empty setup list throws at rsdis[0]. RoomsPostInit, which
        /// runs right after, replaces the active room with Reception.
        /// </summary>
        protected virtual void BindRoomsData()
        {
            var rsdis = epm.RoomsSetupDataInfo.ToArray();

            var activeRoomName = rsdis[0].name;

            foreach (var rsdi in rsdis)
            {
                if (Rooms.Keys.All(name => !name.Equals(rsdi.roomType.ToString())))
                {
                    PrepareRooom(rsdi.roomType, null);
                }

                if (activeRoomName == rsdi.name)
                {
                    _activeRoom = Rooms[rsdi.name];
                }
            }
        }

        public override void OnGameStarted(GameStartedData startedData)
        {
            _ = startedData.IsInitialSave;
        }

        public virtual void StartQueuesFilling() { }


        private void StartPasserbySpawn()
        {
            if (DebugHacks.disablePasserbys)
            {
                return;
            }
            var passerbyRoomName = GetRoomNameOfType(RoomType.PasserbyRoom);
            if (passerbyRoomName == null)
            {
                return;
            }
            if (Rooms.TryGetValue(passerbyRoomName, out var passerbyRoom))
            {
                passerbyRoom.StartPasserbySpawn(passerbySpawnCheckRate, passerbySpawnWarmupCheckRate);
            }
        }

        #region Persistent

        /// <summary>
        /// Rooms are rebuilt from the saved data keyed by type, and RoomCapacity is recreated only
        /// after every room has been prepared.
        /// </summary>
        bool IPersistent<RoomsSaveModel>.Deserialize(RoomsSaveModel save)
        {
            foreach (var room in save.Rooms)
            {
                PrepareRooom(room.Key, room.Value);
            }

            //reset room capacitor after deserialization.
            RoomCapacity = new RoomCapacity(this);
            Binder.injector.Inject(RoomCapacity);

            return true;
        }

        /// <summary>
        /// Keys the save by room type, so ToDictionary throws if two rooms share a type.
        /// </summary>
        RoomsSaveModel IPersistent<RoomsSaveModel>.Serialize()
        {
            return new RoomsSaveModel
            {
                Rooms = Rooms.Values.ToDictionary(room => room.Type, room => room.Serialize())
            };
        }

        void IPersistent.InitDefaultData() { }
        /// <summary>
        /// Starts each load with an empty dictionary, dropping any rooms from a previous load.
        /// </summary>
        void IPersistent.OnPreLoad()
        {
            Rooms = new Dictionary<string, Room>();
        }

        /// <summary>
        /// The success flag is not read. Missing rooms are filled in from setup data, and Reception
        /// is activated.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            BindRoomsData();
            RoomsPostInit();
        }

        /// <summary>
        /// Each room catches up on the time elapsed since the save before Reception is activated
        /// again and the style is refreshed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            foreach (var room in Rooms.Values)
            {
                room.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }

            RoomsPostInit();
            epm.UpdateStyle();
        }

        /// <summary>
        /// Same as a completed load, but also refreshes the style, since OnPostLoad does not
        /// follow.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            BindRoomsData();
            RoomsPostInit();
            epm.UpdateStyle();
        }

        /// <summary>
        /// Keyed by setup name, which is also the room's Name as used by the queue lookups.
        /// </summary>
        protected Dictionary<string, Room> Rooms { get; private set; }

        #endregion
    }
}
