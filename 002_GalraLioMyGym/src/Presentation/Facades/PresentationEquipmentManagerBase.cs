/*
 * Presents equipment as scene actors and keeps them in step with the equipment logic. Logic
 * requests arrive through methods such as CreateEquipmentRequest, BindStaticEquipmentRequest and
 * DestroyEquipmentRequest, keyed by equipment id, and their results live in the actors dictionary.
 * New actors come from prefab lists indexed by subtype and resource id, while static ones are
 * actors already placed in room scenes and found by GetStaticEquipmentList. Clicks on actors go
 * back to logic.SelectEquipmentRequest, and OnSetSelectionEvent then moves the camera and raises
 * the selection events. Room activation and level-up events refresh display mode and availability
 * on the actors already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;
using UnityEngine.EventSystems;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;

namespace GalraLio.MyGym.Presentation.Facades
{
	public abstract class PresentationEquipmentManagerBase : BasePresenter<IPresentationEquipmentManager, IEquipmentManager>, 
			IPresentationEquipmentManager, 
			IEquipmentInteractionProvider, 
			IEquipmentActorSharedDataProvider
	{

		public event EquipmentPlacementUpdated onEquipmentPlacementUpdated;
		public event OnEquipmentSelected onEquipmentSelected;
		public event OnEquipmentDeselected onEquipmentDeselected;
		public event OnEquipmentDestroyed onEquipmentDestroyed;
		/// <summary>
		/// Maps equipment id to its actor and holds only actors that are fully initialised and
		/// placed. The static capacity it reads is set before any instance exists, so declaring it
		/// below this line is harmless.
		/// </summary>
		protected Dictionary<int, IEquipmentActor> actors = new Dictionary<int, IEquipmentActor>(initialActorsCapacity);
		protected static readonly int initialActorsCapacity = 128;

		protected static readonly int initialStaticEquipmentCapacity = 64;
		/// <summary>
		/// Builds GameObject names such as "E:7 bench" from id 7 and a trimmed loc name id.
		/// </summary>
		protected static readonly string nameFormatString = "E:{0} {1}";
		/// <summary>
		/// Trim strips these characters only at the ends of the loc name id, never from its middle.
		/// </summary>
		protected static readonly char[] nameTrimChars = {'"', '\'', '{', '}', '(', ')'};
		
		
		#region Serialized Fields
		/// <summary>
		/// The outer index is the integer value of EstateType.Subtype and the inner array index is
		/// the estate type's resourceId (see FindPrefab).
		/// </summary>
		[HeaderAttribute("Actors prefabs")]
		[ReorderableList(LabelsEnumType = typeof(EstateType.Subtype))]
		public GameObjectsList[] prefabsList;
		
		[Tooltip("Animator Controller parameter name to set to index of animation that must be played on animated equipment")]
		[HeaderAttribute("Animation")]
		public string animationSelectorParameter;
		
		/// <summary>
		/// SelectDeliveryPrefab returns the first entry whose wall flag matches and whose inclusive
		/// min/max size range contains the actor size.
		/// </summary>
		[Header("Equipment delivery & repair")]
		[ReorderableList]
		public DeliveryPrefab[] deliveryPrefabs;
		/// <summary>
		/// A repair prefab matches only when its size equals the actor size exactly and its wall
		/// flag matches too.
		/// </summary>
		[ReorderableList]
		public RepairPrefab[] repairPrefabs;
		
		[HeaderAttribute("Actor customization")]
		public EquipmentActorSettings actorSettings = new EquipmentActorSettings();

		[HeaderAttribute("Overhead UI")]
		public SingleActionIcon equipmentOverheadIconPrefab;
		public HintTextIcon hintTextIconPrefab;
		public HintTextIcon hintStyleTextIconPrefab;
		[EditorAssigned, UnityEngine.SerializeField]
		protected FixedEquipIcon fixedEquipIconPrefab;
		#endregion
		
		#region Private/Protect Fields
		/// <summary>
		/// Set when an actor is selected and cleared only when that same instance is deselected.
		/// </summary>
		protected IEquipmentActor selectedActor;
		/// <summary>
		/// Filled lazily by GetStaticEquipmentList and still null until that method has found at
		/// least one unbound scene actor.
		/// </summary>
		protected Dictionary<StaticEquipmentID, IEquipmentActor> staticEquipment;
		protected int animationSelectorParameterHash;
		protected CameraController cameraController;
		#endregion

		[Inject]
		public IInteractionHubReceiver InteractionHub { get; set; }
		
		
		#region Overrides
		protected override void Awake()
		{
			base.Awake();
			
			// If the parameter name is null or empty, no hash is computed and the hash stays 0.
			if (animationSelectorParameter != null && animationSelectorParameter != string.Empty)
			{
				animationSelectorParameterHash = Animator.StringToHash(animationSelectorParameter);
			}
			// Subscriptions made here are removed in OnDestroy with the same null checks.
			if (clubInteractionProvider != null) {
				clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
				clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
			}
			if (playerProfileInteractionProvider != null) {
				playerProfileInteractionProvider.onLevelUp += OnLevelUp;
			}
		}

		protected override void Start()
		{
			base.Start();

			// Registered in Start, after every Awake has run, so consumers can resolve this
			// presenter as the equipment interaction provider.
			Binder.Bind<IEquipmentInteractionProvider>().To(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (clubInteractionProvider != null) {
				clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
				clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
			}
			if (playerProfileInteractionProvider != null) {
				playerProfileInteractionProvider.onLevelUp -= OnLevelUp;
			}
		}
		#endregion

		#region Equipment control
		
		public void CreateEquipmentRequest(int id, IEquipmentInfo equipmentInfo)
		{
			// A duplicate id is ignored silently, so an actor that already exists is never rebuilt
			// or moved.
			if (!actors.ContainsKey(id))
			{
				var actorPrefab = FindPrefab(equipmentInfo);
				if (actorPrefab == null)
				{
					Debug.LogWarningFormat("Unsupported equipment type '{0}' for actor id: {1}",
							equipmentInfo.estateType.itemType, id);
					return;
				}
				
				var instance = Instantiate(actorPrefab);
				if (instance != null) {
					var equipmentActor = instance.GetComponent<IEquipmentActor>();
					if (equipmentActor != null) {
						// Looks up the room by the string form of roomName; its conductor and
						// display mode are passed to Init below.
						var room = this.clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());
						instance.name = String.Format(nameFormatString, id, equipmentInfo.estateType.locNameId.Trim(nameTrimChars));
						SetActorEventHandlers(equipmentActor, false, false);
						var repairPrefab = SelectRepairPrefab(equipmentActor.size, equipmentActor.wallMounted);
						// A missing repair prefab is only warned about for Strength and Sport
						// items; for other subtypes null is passed to Init without a warning.
						if (repairPrefab == null) {
							if (equipmentInfo.estateType.itemType == EstateType.Subtype.Strength ||
									equipmentInfo.estateType.itemType == EstateType.Subtype.Sport) {
								Debug.LogWarningFormat("There is no repair prefab for equipment '{0}' of size {1} (wall equipment: {2}).",
									equipmentInfo.estateType.locNameId, equipmentActor.size, equipmentActor.wallMounted);
							}
						}
						equipmentActor.Init(this, id, equipmentInfo, room.RoomConductor, room.ActorsDisplayMode,
								SelectDeliveryPrefab(equipmentActor.size, equipmentActor.wallMounted), repairPrefab, actorSettings);
						EquipmentPlacement placement = equipmentInfo.placement;
						// When the stored placement is invalid, the room searches for free space.
						// If that also fails, the actor falls back to RoomCoordinates.Zero rather
						// than being left unplaced.
						if (!placement.Position.IsValid) {
							placement = room.FindFreeSpaceForEquipment(equipmentActor);
							if (!placement.Position.IsValid) {
								Debug.LogWarning($"Invalid placement: {placement} even after re-arranging. Resetting to zero!");
								placement = new EquipmentPlacement(RoomCoordinates.Zero);
							}
						}
						// Subscribed before SetPlacement so that later placement changes of this
						// actor are forwarded to the logic through
						// OnEquipmentActorPlacementUpdated.
						equipmentActor.onEquipmentActorPlacementUpdated += OnEquipmentActorPlacementUpdated;
						equipmentActor.SetPlacement(placement);
						
						// Added only after Init and placement, so lookups by id never return a
						// half-built actor.
						actors.Add(id, equipmentActor);
						UpdateOverheadUI(equipmentActor);
						
						// Equipment loaded as already assembled gets the assembly-complete event
						// at once, so its components can show the finished state.
						if (equipmentInfo.state == EquipmentState.AssemblyComplete) {
							ExecuteEvents.Execute<IEquipmentActorEvents>(equipmentActor.gameObject, null, (target, eventData) => target.OnAssemblyComplete());
						}
					}
				}
			}
		}
		
		public virtual void BindStaticEquipmentRequest(int id, StaticEquipmentID staticEquipmentId, IEquipmentInfo equipmentInfo)
		{
			// Static equipment reuses a scene actor instead of instantiating one. Nothing is bound
			// unless GetStaticEquipmentList has found an actor under this StaticEquipmentID.
			if (!actors.ContainsKey(id))
			{
				var actorPrefab = FindPrefab(equipmentInfo);

				IEquipmentActor instance;
				if (staticEquipment.TryGetValue(staticEquipmentId, out instance))
				{

					var room = this.clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());
					// Captured before Init: a null equipmentInfo means the scene actor has not
					// been bound yet. Only in that case is the placement handler subscribed, which
					// avoids a second subscription on a later bind.
					var dynamically = instance.equipmentInfo == null;
					SetActorEventHandlers(instance, false, false);
					var repairPrefab = SelectRepairPrefab(instance.size, instance.wallMounted);
					if (repairPrefab == null) {
						if (equipmentInfo.estateType.itemType == EstateType.Subtype.Strength ||
							equipmentInfo.estateType.itemType == EstateType.Subtype.Sport) {
							Debug.LogWarningFormat("There is no repair prefab for static equipment '{0}' of size {1} (wall equipment: {2}).",
									staticEquipmentId.ToString(), instance.size, instance.wallMounted);
						}
					}
					var equipmentDeliveryPrefab = SelectDeliveryPrefab(instance.size, instance.wallMounted);
					instance.Init(this, id, equipmentInfo, room.RoomConductor, room.ActorsDisplayMode, equipmentDeliveryPrefab, repairPrefab,actorSettings);
					
					// Uses the stored placement as is, with no free-space search or zero fallback
					// as in CreateEquipmentRequest.
					instance.SetPlacement(equipmentInfo.placement);
					
					if (dynamically) {
						instance.onEquipmentActorPlacementUpdated += OnEquipmentActorPlacementUpdated;
					}
					actors.Add(id, instance);
					UpdateOverheadUI(instance);
				}
			}
		}
		
		public virtual void DestroyEquipmentRequest(int id)
		{
			if (actors.TryGetValue(id, out var instance))
			{
				// Static actors stay in the scene and in actors; only dynamic ones are
				// unsubscribed, destroyed and removed. onEquipmentDestroyed is raised in both
				// cases.
				if (!instance.equipmentInfo.isStatic)
				{
					instance.onEquipmentActorPlacementUpdated -= OnEquipmentActorPlacementUpdated;
					instance.Destroy();
					actors.Remove(id);
				}
				else
				{
					Debug.LogWarningFormat("Static equipment cannot be destroyed: {0} (Static id: {1})", id, instance.equipmentInfo.staticEquipmentId);
				}

				onEquipmentDestroyed?.Invoke(id);
			}
			else
			{
				Debug.LogWarningFormat("Invalid equipment actor id: {0}", id);
			}
		}

		public virtual void EquipmentStartExerciseRequest(int id, int exerciseAnimation, float speed)
		{

			if (actors.TryGetValue(id, out var equipment))
			{
				equipment.selectedEquipmentAnimation = exerciseAnimation;
				equipment.animationSpeed = speed;
			}
		}

		public virtual void EquipmentSwitchExerciseRequest(int id, int exerciseAnimation, float speed)
		{
			if (actors.TryGetValue(id, out var equipment))
			{
				equipment.selectedEquipmentAnimation = exerciseAnimation;
				equipment.animationSpeed = speed;
			}
		}

		public virtual void EquipmentEndExerciseRequest(int id)
		{
			if (actors.TryGetValue(id, out var equipment))
			{
				// -1 clears the exercise animation and the speed returns to the normal rate of 1.
				equipment.selectedEquipmentAnimation = -1;
				equipment.animationSpeed = 1f;
			}
		}
	
		protected internal void OnSetSelectionEvent(int id, bool selected)
		{
			// Unknown ids are ignored. In the selection branch the camera controller is looked up
			// again on every call.
			if (actors.TryGetValue(id, out var instance))
			{
				if (selected) {
					selectedActor = instance;
					selectedActor.SetSelection(true);
					UpdateOverheadUI(selectedActor);
					cameraController = GameObject.FindObjectOfType<CameraController>();
					// Unoccupied Sport equipment that is still in delivery is centred on; other
					// unoccupied Sport equipment takes the offset branch; everything else is
					// fitted to the viewport.
					if (instance.equipmentInfo.estateType.itemType == EstateType.Subtype.Sport && !instance.equipmentInfo.isOccupied) {
						if (instance.equipmentInfo.isInDelivery) {
							cameraController.CenterCameraOn(instance.position);
						}
						else if (cameraController != null) {
							cameraController.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointLeft025.anchorMin);
						}
					} else {
						cameraController.FitToViewport(instance.position);
					}
					if (!instance.equipmentInfo.isOccupied) {
						gui.windows.OnShowDefault();
					}
					
					View.Sound.instance.EquipmentSelect();

					SendEquipmentSelectedEvent(id, instance.equipmentInfo);
				} else {
					instance.SetSelection(false);
					// Overhead UI is refreshed while selectedActor still points at the instance,
					// and the field is cleared only if this was the current selection. The
					// deselected event fires either way.
					if (selectedActor != null && ReferenceEquals(selectedActor, instance)) {
						UpdateOverheadUI(selectedActor);
						selectedActor = null;
					}
					SendEquipmentDeselectedEvent(id);
				}
			}
		}
		
		/// <summary>
		/// Empty hook that subclasses can override.
		/// </summary>
		protected internal virtual void OnReselectEvent(int id)
		{
		}

		/// <summary>
		/// The base has no preview mode: it returns false and never calls onPreviewComplete.
		/// </summary>
		public virtual bool EquipmentStartPreviewModeRequest(IEquipmentInfo equipmentInfo, Action<EquipmentPlacement?> onPreviewComplete)
		{
			return false;
		}

		public virtual void EquipmentEndPreviewModeRequest()
		{
		}
		
		IEnumerable<KeyValuePair<StaticEquipmentID, StaticEquipmentInfo>> IPresentationEquipmentManager.GetStaticEquipmentList()
		{
			// The scan runs only while the cache is null. If no unbound actors exist it stays
			// null, so each call scans again and returns an empty dictionary.
			if (staticEquipment == null)
			{
				List<KeyValuePair<StaticEquipmentID, IEquipmentActor>> equipment =
                        new List<KeyValuePair<StaticEquipmentID, IEquipmentActor>>(initialStaticEquipmentCapacity);
				
				foreach (var kv in clubInteractionProvider.rooms)
				{
					// Passing true includes inactive children, so hidden scene equipment is found
					// as well.
					var equipmentActors = kv.Value.RoomObject.GetComponentsInChildren<IEquipmentActor>(true);

					foreach (var actor in equipmentActors)
					{
						// Only actors without equipmentInfo, meaning not yet bound, count as
						// static candidates. Each is keyed by room type and GameObject name.
						if (actor.equipmentInfo == null)
						{
							equipment.Add(new KeyValuePair<StaticEquipmentID, IEquipmentActor>(new StaticEquipmentID(kv.Value.RoomConductor.RoomSetupDataInfo.roomType, actor.name), actor));
						}
					}
				}
				
				if (equipment.Count > 0)
				{
					// Actors sharing the same room type and name collapse into one entry, and the
					// first one found is kept.
					staticEquipment = equipment.GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.First().Value);
				}
			}
			
			if (staticEquipment == null) return new Dictionary<StaticEquipmentID, StaticEquipmentInfo>();
			// Returns a new dictionary built from each actor's authored estate type, placement,
			// level, lock and editable data, not the cached actor map.
			return staticEquipment.ToDictionary(x => x.Key, x => new StaticEquipmentInfo(x.Value.estateType, x.Value.placement, x.Value.showAtLevel, x.Value.initiallyLocked, x.Value.editable));
		}
		#endregion

		#region Event Handlers

		internal void OnEquipmentAssemblyStartEvent(int id)
		{
			if (actors.TryGetValue(id, out var actor))
			{
				// ExecuteEvents reaches every IEquipmentActorEvents component on the actor's
				// GameObject; ids with no actor are ignored.
				ExecuteEvents.Execute<IEquipmentActorEvents>(actor.gameObject, null, (target, eventData) => target.OnAssemblyStarted());
			}
		}

		internal void OnEquipmentStateChangedEvent(int id, EquipmentState oldState, EquipmentState newState)
		{
			if (actors.TryGetValue(id, out var equipmentActor))
			{
				UpdateOverheadUI(equipmentActor);
			}
		}
		
		internal void OnEquipmentRepairRequiredEvent(int id)
		{
			if (actors.TryGetValue(id, out var actor))
			{
				actor.SetRepairMode(true);
			}
		}
		
		internal void OnEquipmentEndRepairEvent(int id)
		{
			if (actors.TryGetValue(id, out var actor))
			{
				actor.SetRepairMode(false);
			}
		}
		
		internal void OnEquipmentStartUnlockingEvent(int id)
		{
			if (actors.TryGetValue(id, out var actor))
			{
				actor.StartedUnlocking();
			}
		}

		internal void OnEquipmentUpgradedEvent(int id, int upgradeLevel) {
			if (actors.TryGetValue(id, out var equipmentActor))
			{
				// Shows the upgrade hint for 2.5 seconds, then passes the new level to the actor's
				// components through UpgradeEventData.
				ShowHintOverheadUIIcon(equipmentActor, Loc.Get("equipmentUpgradedHintMessage"), 2.5f);
				ExecuteEvents.Execute<IEquipmentActorEvents>(equipmentActor.gameObject, 
					new UpgradeEventData(upgradeLevel),
					(target, eventData) => target.OnUpgraded((UpgradeEventData)eventData));
			}
		}
		#endregion

		#region Public API

		IEquipmentActor IEquipmentInteractionProvider.GetEquipmentActor(int equipmentId)
		{
			// Returns null for an unknown id, unlike ActorOf.
			return actors.TryGetValue(equipmentId, out var actor) ? actor : null;
		}

		public IEquipmentActor ActorOf(IEquipmentInfo equipment)
		{
			// The dictionary indexer throws KeyNotFoundException when no actor has that id.
			return actors[equipment.id];
		}

		public virtual EquipmentMovementMarker movementMarker
		{
			get
			{
				return null;
			}
		}

		int IEquipmentActorSharedDataProvider.animationSelectorParameterHash
		{
			get { return animationSelectorParameterHash; }
		}

		int IEquipmentInteractionProvider.selectedEquipmentId
		{
			get { return logic.selectedEquipmentId; }
		}

		IDictionary<int, IEquipmentActor> IEquipmentInteractionProvider.Equipment
		{
			// Exposes the live dictionary itself, so callers see later additions and removals.
			get { return actors; }
		}
		
		public virtual int editingEquipmentId
		{
			get { return EquipmentData.InvalidId; }
		}

		public virtual bool isInEditMode
		{
			get
			{
				return logic.isInEditMode;
			}
		}

		public virtual void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected)
		{
			// Only known, selectable actors reach the logic. The logic then decides the selection,
			// which comes back through OnSetSelectionEvent.
			if (actors.TryGetValue(equipmentId, out var actor) && actor.selectable)
			{
				logic.SelectEquipmentRequest(equipmentId);
			}
		}

		public virtual void DeselectEquipmentRequest()
		{
			// Deselection is requested by selecting EquipmentData.InvalidId.
			logic.SelectEquipmentRequest(EquipmentData.InvalidId);
		}

		public virtual void DeselectEquipmentIfSelectedRequest(int equipmentId)
		{
		}

		#endregion

		#region Private Methods
		protected void UpdateOverheadUI(int actorId)
		{
			if (actors.TryGetValue(actorId, out var actor))
			{
				UpdateOverheadUI(actor);
			}
		}

		protected void SendEquipmentSelectedEvent(int id, IEquipmentInfo equipmentInfo)
		{
			onEquipmentSelected?.Invoke(id, equipmentInfo);
			// The lookup result is ignored, so for an unknown id the hub event carries a null
			// View.
			actors.TryGetValue(id, out var actor);
			InteractionHub.ReceiveEvent<IEquipmentActor>(new EquipmentClickedInteractionEvent() { View = actor });
		}
		
		protected void SendEquipmentDeselectedEvent(int id)
		{
			onEquipmentDeselected?.Invoke(id);
		}
		
		protected GameObject FindPrefab(IEquipmentInfo equipmentInfo)
		{
			// Two-level lookup: for example, itemType value 2 with resourceId 3 yields
			// prefabsList[2].array[3]. Any index out of range gives null, which
			// CreateEquipmentRequest reports as an unsupported type.
			var prefabs = SelectPrefabList(equipmentInfo.estateType);
			if (prefabs != null) 
			{
				var resourceId = equipmentInfo.estateType.resourceId;
				if (resourceId >= 0 && resourceId < prefabs.array.Length)
				{
					return prefabs.array[resourceId];
				}
			}
			
			return null;
		}
		
		protected void ShowHintOverheadUIIcon(int id, string text_, float delay = 5f)
		{
			if (actors.TryGetValue(id, out var actor))
			{
				ShowHintOverheadUIIcon(actor, text_, delay);
			}			
		}
		
		protected void ShowHintOverheadUIIcon(IEquipmentActor actor, string text_, float delay = 5)
		{
			// Creates a new icon on every call. It is drawn in front only when this actor is the
			// one the logic has selected.
			var iconHolder = new OverheadIconInstanceHolder<HintTextIcon>(hintTextIconPrefab);
			iconHolder.icon.autoHideDelay = delay;
			iconHolder.instance.txtHint.text = text_;
			iconHolder.icon.FrontIcon = actor.id == logic.selectedEquipmentId;
			actor.SetOverheadUIIcon(iconHolder, true);
		}

		/// <summary>
		/// Empty hook that subclasses can override; CreateEquipmentRequest, state changes and
		/// selection all call it.
		/// </summary>
		protected virtual void UpdateOverheadUI(IEquipmentActor actor)
		{
		}

		protected virtual void SetActorEventHandlers(IEquipmentActor actor, bool editingMode, bool allowPlacing)
		{
			// The lambda captures the actor, so selectable is checked at click time rather than
			// when the listener is added.
			actor.pointerClickEvent.AddListener((id, data) => {
					if (actor.selectable) {
						logic.SelectEquipmentRequest(id);
					}
				}); 
		}

		#endregion

		#region Support Methods
		
		GameObjectsList SelectPrefabList(EstateType estateType)
		{
			var subType = (int) estateType.itemType;
			if (prefabsList != null && subType >= 0 && subType < prefabsList.Length) {
				return prefabsList[subType];
			}
			return null;
		}

		GameObject SelectDeliveryPrefab(RoomCoordinates size, bool wallEquipment)
		{
			foreach (var deliveryPrefabItem in deliveryPrefabs)
			{
				var dpi = deliveryPrefabItem;
				// For example, size (2,1) without wall mounting matches an entry whose min is
				// (1,1) and max is (2,2). Returns null when no entry matches.
				if (dpi.wallEquipment == wallEquipment && size.x >= dpi.minSize.x && size.y >= dpi.minSize.y &&
				    size.x <= dpi.maxSize.x && size.y <= dpi.maxSize.y)
				{
					return dpi.prefab;
				}
			}

			return null;
		}

		GameObject SelectRepairPrefab(RoomCoordinates size, bool wallEquipment)
		{
			int index = Array.FindIndex(repairPrefabs, pi => pi.size == size && pi.wallEquipment == wallEquipment);
			if (index < 0) {
				return null;
			}
			return repairPrefabs[index].prefab;
		}

		private void OnRoomActivatedEvent(string roomName)
		{
			// Activation and deactivation both re-read the room's current display mode and apply
			// it to that room's actors.
			UpdateActorsDisplayMode(roomName);
		}

		private void OnRoomDeactivatedEvent(string roomName)
		{
			UpdateActorsDisplayMode(roomName);
		}

		void OnLevelUp(int level) {
			foreach (var pair in actors) {
				// On level-up every actor re-evaluates its availability, since unlock conditions
				// may now be met.
				pair.Value.UpdateAvailability();
			}
		}

		void OnEquipmentActorPlacementUpdated(int id, EquipmentPlacement placement) {
			(logic as EquipmentManagerGame)?.OnEquipmentPlacementUpdated(id, placement);
		}

		private void UpdateActorsDisplayMode(string roomName)
		{
			var displayMode = this.clubInteractionProvider.GetRoom(roomName).ActorsDisplayMode;
			foreach (var actorPair in actors)
			{
				var actor = actorPair.Value;
				// Actors are matched to the room by comparing the string form of roomName with the
				// event's room name.
				if (actor.equipmentInfo.roomName.ToString() == roomName)
				{
					actor.SetDisplayMode(displayMode);
				}
			}
		}

		#endregion
	}
}
