/*
 * Collects the scene's room views and sits between them and the room logic. Awake fills the rooms
 * map from the "_Rooms" object; Subscribe, Start and OnDestroy iterate that map, so it must be
 * filled before any of them runs. A view's activate or deactivate request updates a candidate list
 * and asks the IRoomManager to act. The logic's activated and deactivated events then set
 * _activeRoomName and switch the matching view's Activator. Floor pointer events from every view
 * are re-raised on this presenter, and clicks are also converted to room coordinates and sent to
 * the InteractionHub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using GalraLio.MyGym.View;
using GalraLio.MyGym.Utils;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine.EventSystems;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Presentation.Facades
{
	public abstract class RoomsPresenterBase : BasePresenter<IPresentationClub, IRoomManager>, IPresentationClub, IClubInteractionProvider, IActivateDeactiavateWatchable
	{
        public static readonly string roomsRootObjectName = "_Rooms";

        public GameObject wallFloorTexturesPrefab;

        /// <summary>
        /// Keyed by setup name or GameObject name (see Awake). RoomType-based lookups use the
        /// enum's ToString(), so they only find rooms whose key equals the enum name.
        /// </summary>
        protected Dictionary<string, IRoomView> rooms;
        [Inject]
        public StyleUpdated StyleUpdated { get; set; }

        [Inject]
        public InteractionHub InteractionHub { get; set; }

        public event FloorPointerClickEvent onFloorPointerClick;
		public event FloorPointerDownEvent onFloorPointerDown;
		public event FloorPointerUpEvent onFloorPointerUp;

		public event RoomResizedEvent onRoomResizedEvent;
		public event Providers.RoomDeactivatedEvent onRoomDeactivatedEvent;
		public event Providers.RoomActivatedEvent onRoomActivatedEvent;

		IDictionary<string, IRoomView> IClubInteractionProvider.rooms
		{
			get { return rooms; }
		}

		public IRoomView activeRoom
		{
			// An empty name means no room is active, and then this property returns null.
			get { return _activeRoomName != String.Empty ? GetRoom(_activeRoomName) : null; }
		}

		string IClubInteractionProvider.activeRoomName
		{
			get { return _activeRoomName; }
		}

		/// <summary>
		/// Only OnRoomActivatedEvent sets this name, and only OnRoomDeactivatedEvent clears it.
		/// </summary>
		protected string _activeRoomName = String.Empty;
		/// <summary>
		/// Rooms that asked to be activated and have not yet asked to be deactivated. The last
		/// element is the most recent request and serves as the fallback when a room leaves.
		/// </summary>
		protected List<RoomType> activeRoomCandidates = new List<RoomType>(8);


		public IEnumerable<Data.Room.IRoomSetupDataInfo> RoomsSetupDataInfo
		{
			get
			{
				// Views without a RoomConductor have no setup data and are skipped.
				return rooms.Values.Where(room => room.RoomConductor != null).Select(room => room.RoomConductor.RoomSetupDataInfo);
			}
		}

		#region BasePresenter overrides
		public override void Subscribe(IRoomManager logic)
		{
			base.Subscribe(logic);

			// Rooms with a conductor start inactive. Each view's own activation events are
			// re-raised on this presenter's events.
			foreach (var r in rooms.Values)
			{
				if (r.RoomConductor != null)
					r.Activator.SetActiveState(false);
				r.onRoomActivatedEvent += (roomName) =>
				{
					if (onRoomActivatedEvent != null)
						onRoomActivatedEvent(roomName);
				};
				r.onRoomDeactivatedEvent += roomName =>
				{
					if (onRoomDeactivatedEvent != null)
						onRoomDeactivatedEvent(roomName);
				};
			}
			logic.onRoomActivatedEvent += OnRoomActivatedEvent;
			logic.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
		}

		

		public override void Unsubscribe(IRoomManager logic)
		{
			base.Unsubscribe(logic);

			logic.onRoomActivatedEvent -= OnRoomActivatedEvent;
			logic.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
			// After this, the request handlers and AllowRoomsActivation need a new Subscribe
			// before they can reach the logic again.
			this.logic = null;
		}

		protected override void Awake()
		{
			base.Awake();

			// InitRooms returns null when the root object, its GameObjectsArray or the array's
			// entries are missing. Reading Length then throws, so the scene must supply a
			// non-empty list.
			var roomViews = InitRooms();
			rooms = new Dictionary<string, IRoomView>(roomViews.Length);
			foreach (var roomView in roomViews)
			{
				// Two views that resolve to the same name make Dictionary.Add throw.
				var roomName = roomView.RoomConductor != null ? roomView.RoomConductor.RoomSetupDataInfo.name : roomView.RoomObject.name;
				rooms.Add(roomName, roomView);
			}
		}


		protected override void Start()
		{
			base.Start();

			// Exposes this presenter to other injected objects through the
			// IClubInteractionProvider interface.
			Binder.Bind<IClubInteractionProvider>().ToValue(this);

			equipmentInteractionProvider.onEquipmentDestroyed += OnEquipmentDestroyed;

			foreach (var r in rooms.Values)
			{
				r.deactivateRoomRequest += OnDeactivateRoomRequest;
				r.activateRoomRequest += OnActivateRoomRequest;
				r.floorPointerClickEvent += OnFloorPointerClick;
				r.floorPointerDownEvent += OnFloorPointerDown;
				r.floorPointerUpEvent += OnFloorPointerUp;
			}
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            equipmentInteractionProvider.onEquipmentDestroyed -= OnEquipmentDestroyed;
            foreach (var r in rooms.Values)
            {
                r.deactivateRoomRequest -= OnDeactivateRoomRequest;
                r.activateRoomRequest -= OnActivateRoomRequest;
                r.floorPointerClickEvent -= OnFloorPointerClick;
                r.floorPointerDownEvent -= OnFloorPointerDown;
                r.floorPointerUpEvent -= OnFloorPointerUp;
            }

		}

        public void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, List<Data.Room.RoomBlock> unlockedBlocks, bool animate)
		{
			IRoomView room;
			// An unknown room name is ignored silently. The resize event fires only after the view
			// has been resized.
			if (rooms.TryGetValue(roomName, out room))
			{
				room.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
				if (onRoomResizedEvent != null)
					onRoomResizedEvent(roomName, newSize);
			}
		}

		public int GetRoomZonesCount(string roomName, string zoneNamePrefix)
		{
			IRoomView room;
			if (rooms.TryGetValue(roomName, out room)) return room.GetRoomZonesCount(zoneNamePrefix);
			// -1 marks an unknown room, so callers can tell it apart from a room with zero zones.
			return -1;
		}

		public IRoomView GetRoom(RoomType type)
		{
			IRoomView room;
			// Matches by key, while GetRoomOfType matches the conductor's roomType. The two differ
			// when a room's key is not its type name.
			rooms.TryGetValue(type.ToString(), out room);
			return room;
		}

		public virtual void ShowGymUnlockMessage(string title, string message, RoomType roomname, ISkippable skippable)
		{

		}

		public virtual void ShowGymUnlockMessage(string title, string message, RoomType roomName, Data.Cost cost)
		{
		}

		public IRoomView GetRoom(string roomName)
		{
			IRoomView room;
			rooms.TryGetValue(roomName, out room);
			return room;
		}

		public IRoomView GetRoomOfType(RoomType roomType)
		{
			return rooms.Values.Where(room => room.RoomConductor != null && room.RoomConductor.RoomSetupDataInfo.roomType == roomType).FirstOrDefault();
		}

		public bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null)
		{
			IRoomView room;
			if (rooms.TryGetValue(roomName, out room))
			{
				room.StartTransitionToRoom(onComplete);
				return true;
			}
			else
			{
				// For an unknown room the callback runs at once with false. Otherwise completion
				// is left to the view.
				if (onComplete != null)
					onComplete(false);
                return false;
            }
        }

		public void AllowRoomsActivation(bool allow)
		{
			this.logic.AllowRoomsActivation(allow);
		}

		public void UpdateStyle()
		{
			StyleUpdated.Dispatch();
		}

		protected virtual void OnRoomDeactivatedEvent(RoomType roomName)
		{
			IRoomView room;
			// Does nothing while no room is active or when the name is unknown. Otherwise it
			// clears the active name and switches that view off.
			if (_activeRoomName != string.Empty && rooms.TryGetValue(roomName.ToString(), out room))
			{
				_activeRoomName = string.Empty;
				room.Activator.SetActiveState(false);
			}
		}

		protected virtual void OnRoomActivatedEvent(RoomType roomName)
		{
			// Only logs here; activation still goes ahead, and the previously active view is not
			// switched off.
			if (_activeRoomName != String.Empty && _activeRoomName != roomName.ToString())
				Debug.LogWarningFormat("Trying to activate room while another room is still active (old room: {0}, new room: {1})!", _activeRoomName, roomName);

			IRoomView room;
			if (rooms.TryGetValue(roomName.ToString(), out room))
			{
				_activeRoomName = roomName.ToString();
				room.Activator.SetActiveState(true);

			}
		}

		protected static IRoomView[] InitRooms()
		{
			IRoomView[] views = null;

			// GameObject.Find returns only active objects, so an inactive "_Rooms" root yields
			// null.
			var roomsRootGO = GameObject.Find(roomsRootObjectName);
			if (roomsRootGO != null)
			{
				var gameObjectsArray = roomsRootGO.GetComponent<GameObjectsArray>();
				if (gameObjectsArray != null)
				{
					if (gameObjectsArray.array.Length > 0)
					{
						views = new IRoomView[gameObjectsArray.array.Length];
						for (var i = 0; i < gameObjectsArray.array.Length; i++)
						{
							var roomView = gameObjectsArray.array[i].GetComponent<IRoomView>();
							views[i] = roomView;
						}
					}
				}
			}
			return views;
		}
        #endregion

        private void OnActivateRoomRequest(RoomType type)
		{
			var name = type.ToString();

			// A repeated request moves the type to the end of the list. For example, [Gym, Pool,
			// Spa] with Pool requested sorts Pool after everything. Because List.Sort is unstable,
			// Gym and Spa may swap places.
			if (activeRoomCandidates.Contains(type))
			{
				if (activeRoomCandidates.Count > 1)
					activeRoomCandidates.Sort((x, y) => x == type ? 1 : y == type ? -1 : 0);
			}
			else
				activeRoomCandidates.Add(type);


			// The logic is asked only when the room is not already active. The logic's callback,
			// not this method, sets _activeRoomName.
			if (_activeRoomName != name)
				this.logic.ActivateRoom(type);
		}

		private void OnDeactivateRoomRequest(RoomType roomName)
		{
			// Example: with candidates [Gym, Pool] and Pool active, a Pool request leaves [Gym],
			// deactivates Pool, then activates Gym. ActivateRoom is called for the last candidate
			// even when it is already active.
			if (activeRoomCandidates.Contains(roomName))
				activeRoomCandidates.Remove(roomName);

			if (_activeRoomName == roomName.ToString())
				logic.DeactivateRoomRequest(roomName);

			if (activeRoomCandidates.Count > 0)
				logic.ActivateRoom(activeRoomCandidates[activeRoomCandidates.Count - 1]);
		}

		private void OnFloorPointerClick(PointerEventData pointerEventData, RoomType roomName)
		{
			if (onFloorPointerClick != null)
				onFloorPointerClick(pointerEventData, roomName);

			// Conversion uses the active room's transform and coordinate mapper, not the roomName
			// argument. It therefore needs an active room that has a RoomConductor.
			var worldPoint = pointerEventData.pointerPressRaycast.worldPosition;
			Vector3 localPoint = activeRoom.RoomObject.transform.InverseTransformPoint(worldPoint);
			// The local point is rounded to the nearest room coordinates and wrapped as a
			// destination.
			var coordinates = new CoordinatesDestination(activeRoom.RoomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(localPoint));
			InteractionHub.ReceiveEvent(new FloorClickedInteractionEvent()
			{
				EventData = pointerEventData,
				View = roomName,
				Destination = coordinates
			});
		}

		private void OnFloorPointerDown(PointerEventData pointerEventData, RoomType roomName)
		{
			if (onFloorPointerDown != null)
				onFloorPointerDown(pointerEventData, roomName);
		}

		private void OnFloorPointerUp(PointerEventData pointerEventData, RoomType roomName)
		{
			if (onFloorPointerUp != null)
				onFloorPointerUp(pointerEventData, roomName);
		}

		/// <summary>
		/// Any equipment removal triggers a style refresh through the StyleUpdated signal.
		/// </summary>
		private void OnEquipmentDestroyed(int equipmentId)
		{
			UpdateStyle();
		}
	}

	/// <summary>
	/// Payload sent to the InteractionHub for a floor click: the pointer data, the clicked room's
	/// type and the rounded room-coordinate destination.
	/// </summary>
	public class FloorClickedInteractionEvent : IInteractionEvent<RoomType>
	{
		public PointerEventData EventData
		{
			get;
			set;
		}

		public RoomType View
		{
			get;
			set;
		}

		public Destination Destination
		{
			get;
			set;
		}
	}
}
