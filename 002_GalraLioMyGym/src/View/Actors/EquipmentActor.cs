/*
 * Represents one piece of room equipment as a Unity component that keeps a grid placement (cell
 * position plus heading) in step with its transform and with the room conductor's occupation map.
 * Outside edit mode, a new placement is committed at once. In edit mode, moves go to a pending
 * placement that is checked against the map and then committed or reverted by EndEditMode.
 * Characters get approach, working and leaving points from name-prefixed child transforms, with
 * navmesh sampling and the footprint perimeter as fallbacks. While the equipment is in use it
 * switches the animator, renderers and shadow property blocks. Delivery, locked and repair states
 * are shown through prefab instances parented under the equipment. Init must run before the
 * placement, navigation and selection members because it sets actorSettings, equipmentInfo and the
 * room conductor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using DG.Tweening;


using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actions;

#pragma warning disable 0067

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Awake and the other callbacks also run in the editor outside play mode. That is why Start
    /// checks Application.isPlaying and why the selection marker is shown in the editor only when
    /// not playing.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class EquipmentActor : Actor<int>, IEquipmentActor, IActor<int>, IEquipmentActorEvents, IEventSystemHandler, IDragHandler, IInitializePotentialDragHandler
    {
        #region Static helpers

        /// <summary>
        /// Seconds that SwitchToImpostorJob waits after StopUsingEquipment before it turns the
        /// animator off and shows the impostor renderer. Using the equipment again within that time
        /// stops the pending switch.
        /// </summary>
        private static readonly float impostorCooldownTime = 5f;
        
        /// <summary>
        /// Awake collects child transforms whose names start with these prefixes. Working points
        /// are sorted by name, so exercise tier 1 maps to the first name in sort order.
        /// </summary>
        private static readonly string approachPointPrefix = "approach_point";
        private static readonly string workingPointPrefix = "working_point";
        private static readonly string leavingPointPrefix = "leaving_point";

        /// <summary>
        /// Awake collects child renderers with this tag as auxRenderers. HideMainModel and
        /// ShowMainModel switch them together with the main mesh.
        /// </summary>
        private static readonly string auxRenderersTag = "Equipment";

        #endregion

        #region Estate and room data

        // Doesn't exist in roombuilder scene.
        [NonSerialized] public IEquipmentInfo equipmentInfo = null;

        #endregion Estate data

        #region Editor-assigned settings

        /// <summary>
        /// Init overwrites this with equipmentInfo.estateType.id, so the serialized value only
        /// matters before Init has run.
        /// </summary>
        [HideInInspector]
        public int estateType;

        // Appearance and logic settings

        [Header("Sizes and orientation")]
        public RoomCoordinates size;                             // Width in room cells (x) and distance from walls (y)        
        /// <summary>
        /// The shift is rotated by the heading before use. GetLocalPositionForPlacement adds it to
        /// the aligned position, and UpdateCarpetAndSelectionMarkerTransform subtracts it again so
        /// the carpet and markers stay on the footprint.
        /// </summary>
        [Tooltip("Additional shift from pivot (X and Z are in room cell scale!, Y is in native scale).")]
        public Vector3 shift;                                    // Additional shift from pivot.
        [Tooltip("This shift is applied for carpets and selection markers.")]
        public Vector3 carpetAndMarkersShift;                    // Additional shift applied for carpets and selection markers.
        [Tooltip("Additional rotation (in degrees) that is applied to object.")]
        public float additionalRotation;                         // Additional rotation in degrees to shift object model.
        /// <summary>
        /// When true, the wall-related properties treat the footprint as size.x by one row,
        /// wallPosition depends on the heading, and size2D uses the wall size for the movement
        /// marker.
        /// </summary>
        [Tooltip("Width that it occupies on floor (in room cells). Optional, set to 0 if it doesn't use wall space.")]
        public bool wallMounted;        
        /// <summary>
        /// When set, the wall footprint grows by one cell at each end: wallSizeWithMargin is size.x
        /// + 2, and wallPositionWithMargin starts one cell earlier along the wall.
        /// </summary>
        [Tooltip("Uses additional 1-cell wall margin disallowing placement of other wall objects too close.")]
        public bool hasWallMargin;        
        [Header("Occupation settings.")]
        [Tooltip("Equipment uses floor space specified bt size (default). Turn off for pure wall-mounted equipment. It's size is still used for placement and must be valid but it doesn't gets 'occupied'.")]
        public bool occupiesFloorSpace = true;

        // Prefabs of helper objects.

        [Header("Prefabs of helper objects.")]
        public GameObject carpetPrefab;                     // Prefab of carpet that grows to object's size.
        public GameObject selectionPrefab;                  // Prefab of selection markers at object's corners.
        /// <summary>
        /// If these two prefab fields are empty, Init falls back to the generic prefabs passed in.
        /// Instances are created as inactive children.
        /// </summary>
        public GameObject deliveryImpostorPrefab;           // Object that replaces 3D equipment model while it's in delivery.
        public GameObject repairOrLockedMarkerPrefab;       // Object that appears on top of 3D model when it's under repair or locked.

        // Gameplay settings.

        [Header("Gameplay settings.")]
        public bool alwaysAnimated;                         // Means that it always stays "turned on", useful for light and static animations.
        public bool initiallyLocked;                        // Means it starts disabled and requires player to unlock it.
        /// <summary>
        /// Only StartEditMode, EndEditMode, SetPlacement and ResetPlacement read this. A
        /// non-editable object still enters edit mode, but its pending placement, occupation entry
        /// and marker are left alone.
        /// </summary>
        public bool editable = true;                        // Can user edit it during room design mode.
        public bool selectable = true;                      // Can user select it during room design mode.
        /// <summary>
        /// Read by UpdateAvailability, and only for static equipment. A value of 0 leaves the
        /// object's active state untouched.
        /// </summary>
        public int showAtLevel;                             // Player level required to have this equipment in her room - 0 means disabled filter.

        // Animation transition settings.

        [Header("Animation transition settings.")]
        public float exerciseMovementTransitionTime;        // Default transition time to working node. Used if navigate request doesn't have transition time specified.
        /// <summary>
        /// Both transition times are copied into every NavigationPoint this class returns.
        /// </summary>
        public float exerciseRotationTransitionTime;        // Default transition time of rotation to face working node direction.

        #endregion Editor-assigned settings

        #region Editor-generated shortcuts and helpers

        /// <summary>
        /// Committed placement. It is not serialized, so Awake recomputes it from the transform
        /// when a conductor exists, and Init sets it from equipmentInfo.
        /// </summary>
        [NonSerialized]
        protected EquipmentPlacement placement;       // Point that is located at object position in world.
        /// <summary>
        /// Created lazily by the interface getter. OnDrag forwards events only once something has
        /// read that getter.
        /// </summary>
        protected EquipmentActorDragEvent dragEvent;

        /// <summary>
        /// Filled only in Init, and only when the root object has its own NavMeshObstacle. Element
        /// 0 is that obstacle, followed by the GetComponentsInChildren result. Otherwise the array
        /// stays null and SetObstaclesState does nothing.
        /// </summary>
        protected NavMeshObstacle[] obstacles;             // Array containing all navmesh obstacles positioned in hierarchy.
        protected Transform[] approachingPoints;           // Array of approach points of object's model.
        protected Transform[] leavingPoints;               // Array of points leaving/exit points of object's model.
        /// <summary>
        /// Tier N uses index N-1, clamped to the array bounds in GetWorkingPoint.
        /// </summary>
        protected Transform[] workingPoints;               // Array of working node points defined in splines separated by tier.

        /// <summary>
        /// Placement being edited. While editingThisEquipment is true, the interface placement and
        /// all oriented-size and wall properties read this instead of placement.
        /// </summary>
        protected EquipmentPlacement pendingPlacement;       // Point that is located at object position in world.        
        /// <summary>
        /// Result from the last AddEquipmentToOccupationMap or CheckOccupationMap.
        /// RemoveEquipmentFromOccupationMap takes it by ref, so it must be the value returned when
        /// the entry was added.
        /// </summary>
        protected PlacementResult placementState;          // Last known room occupation map placement state.
        protected GameObject carpet;
        protected GameObject selectionMarker;

        protected Animator animator;                 // Appropriate animator if any.
        /// <summary>
        /// Kept so that StartUsingEquipment, or a second StopUsingEquipment, can stop the delayed
        /// switch before it disables the animator.
        /// </summary>
        protected IEnumerator switchToImpostorJob;   // Job for toggling renderers for skinned mesh.
        /// <summary>
        /// Non-null while a wrong-placement highlight is waiting to be reset.
        /// CancelWrongPlacementHighlight acts only when this is set.
        /// </summary>
        protected IEnumerator wrongPlacementHighlightJob;  // Job for resetting the wrong placement highlight.

        // Current object's animation state.
        protected int selectedEquipmentAnimation;
        /// <summary>
        /// Set through the interface. StartUsingEquipment applies it to animator.speed, and
        /// StopUsingEquipment resets the animator to 1.
        /// </summary>
        protected float animationSpeed;

        // Current states for activity-based swap of rendering approach.
        protected Renderer mainMeshRenderer;
        protected Renderer impostorMeshRenderer;
        /// <summary>
        /// Whichever renderer is currently meant to be visible, main or impostor. ShowMainModel
        /// enables only this one.
        /// </summary>
        protected Renderer currentMeshRenderer;
        protected Renderer[] auxRenderers;        

        // Appearance and logic settings
        protected EquipmentActorSettings actorSettings;

        // Special mechanisms that might not exist on this object.
        protected MaterialsReplacement materialsReplacement;
        protected GameObject deliveryImpostorInstance;       // Instance of prefab.
        protected GameObject repairOrLockedMarkerInstance;   // Instance of a prefab.

        // Editing state-related helpers.

        protected bool editingThisEquipment = false;
        /// <summary>
        /// Captured in Awake. UpdateVisibility restores it when the display mode is not Hidden.
        /// </summary>
        protected int originalLayer;                      // Need to prevent user interaction while object is still in construction.
        
        // SHadow renderer helpers
        protected MaterialPropertyBlock shadowNormalMPB;
        /// <summary>
        /// Both blocks are copied from the shadow renderer's own block in Awake and differ only in
        /// ColorSelector. StartUsingEquipment applies the "using" block and StopUsingEquipment the
        /// normal one.
        /// </summary>
        protected MaterialPropertyBlock shadowUsingMPB;

        // Helpers for flying characters.
        protected Transform workingCharacterTransform;
        /// <summary>
        /// Remembered by StartUsingEquipment so that UpdateLocalTransform can move the exercising
        /// character to the new working point when the equipment moves while in use.
        /// </summary>
        protected int workingCharacterExerciseTier;

        /// <summary>
        /// Cached by GetClosestApproachingPoint and by the approach-point branch of
        /// GetClosestNavigationPoint. StopUsingEquipment clears it.
        /// </summary>
        protected NavigationPoint? lastClosestApproachingPoint;

        /// <summary>
        /// Raised with id and placement only after a valid commit, either from SetPlacement outside
        /// edit mode or from EndEditMode when not destroying.
        /// </summary>
        public event EquipmentActorPlacementUpdated onEquipmentActorPlacementUpdated;

        #endregion Editor-generated shortcuts and helpers

        #region Inlined properties in C++ manner (getters and setters mess)

        #region getter/setter pairs

        IEquipmentInfo IEquipmentActor.equipmentInfo
        {
            get { return equipmentInfo; }
        }

        /// <summary>
        /// Local Y rotation with additionalRotation taken out, kept in 0..360. For y=100 and
        /// additional 10: (100+360-10)%360 = 90. For y=5 and additional 10, adding 360 first gives
        /// 355 instead of -5.
        /// </summary>
        public Vector3 rotationEuler
        {
            get
            {
                Vector3 e = transform.localRotation.eulerAngles;
                if (additionalRotation != 0.0f)
                {
                    e.y = (e.y + 360.0f - additionalRotation) % 360.0f;
                }
                return e;
            }
        }


        /// <summary>
        /// These two setters are write-only. They take effect at the next StartUsingEquipment.
        /// </summary>
        int IEquipmentActor.selectedEquipmentAnimation
        {
            set { selectedEquipmentAnimation = value; }
        }

        float IEquipmentActor.animationSpeed
        {
            set { animationSpeed = value; }
        }

        #endregion getter/setter pairs

        #region getters only

        /// <summary>
        /// Callers going through the interface see the pending placement while this object is being
        /// edited.
        /// </summary>
        EquipmentPlacement IEquipmentActor.placement
        {
            get { return editingThisEquipment ? pendingPlacement : placement; }
        }

        public RoomCoordinates wallPosition
        {
            get
            {
                // Chooses the cell on the wall side by heading. Headings 0 and 1 use Position as
                // is; heading 2 moves y to the last row and heading 3 moves x to the last column.
                // Example: heading 2, Position (4,2), oriented size (3,2) gives (4,3). Other
                // headings and floor equipment return the raw position.
                if (wallMounted)
                {
                    EquipmentPlacement currentPlacement = editingThisEquipment ? pendingPlacement : placement;
                    RoomCoordinates orientedSize = this.orientedSize;
                    switch (currentPlacement.Heading)
                    {
                        case 0: return new RoomCoordinates(currentPlacement.Position.x, currentPlacement.Position.y);
                        case 1: return new RoomCoordinates(currentPlacement.Position.x, currentPlacement.Position.y);
                        case 2: return new RoomCoordinates(currentPlacement.Position.x, currentPlacement.Position.y + orientedSize.y - 1);
                        case 3: return new RoomCoordinates(currentPlacement.Position.x + orientedSize.x - 1, currentPlacement.Position.y);
                    }
                }
                return editingThisEquipment ? pendingPlacement.Position : placement.Position;
            }
        }

        public RoomCoordinates wallPositionWithMargin
        {
            get
            {
                // Same corner as wallPosition, moved back one cell along the wall when
                // hasWallMargin is set: x for headings 0 and 2, y for 1 and 3. Example: heading 0,
                // Position (4,0), size.x 3 gives start (3,0), and the margin width of 5 covers
                // cells 3 to 7.
                if (wallMounted)
                {
                    EquipmentPlacement currentPlacement = editingThisEquipment ? pendingPlacement : placement;
                    RoomCoordinates orientedSize = this.orientedSize;
                    int offset = hasWallMargin ? 1 : 0;
                    switch (currentPlacement.Heading)
                    {
                        case 0: return new RoomCoordinates(currentPlacement.Position.x - offset, currentPlacement.Position.y);
                        case 1: return new RoomCoordinates(currentPlacement.Position.x, currentPlacement.Position.y - offset);
                        case 2: return new RoomCoordinates(currentPlacement.Position.x - offset, currentPlacement.Position.y + orientedSize.y - 1);
                        case 3: return new RoomCoordinates(currentPlacement.Position.x + orientedSize.x - 1, currentPlacement.Position.y - offset);
                    }
                }
                return editingThisEquipment ? pendingPlacement.Position : placement.Position;
            }
        }

        RoomCoordinates IEquipmentActor.size
        {
            get { return size; }
        }

        RoomCoordinates IEquipmentActor.wallSize
        {
            // Not oriented: width by one row for wall-mounted items, the full size otherwise.
            get { return wallMounted ? new RoomCoordinates(size.x, 1) : size; }
        }

        RoomCoordinates IEquipmentActor.wallSizeWithMargin
        {
            get { return wallMounted ? new RoomCoordinates(hasWallMargin ? size.x + 2 : size.x, 1) : size; }
        }

        public RoomCoordinates orientedSize
        {
            // size rotated to the current heading, taken from the pending placement while editing.
            // The wall and perimeter helpers depend on it.
            get { return size.GetOrientedSize(editingThisEquipment ? pendingPlacement.Heading : placement.Heading); }
        }

        public RoomCoordinates orientedWallSize
        {
            get
            {
                // For floor equipment both wall-size properties return default coordinates.
                if (wallMounted)
                {
                    int heading = editingThisEquipment ? pendingPlacement.Heading : placement.Heading;
                    return new RoomCoordinates(size.x, 1).GetOrientedSize(heading);
                }
                return new RoomCoordinates();
            }
        }

        public RoomCoordinates orientedWallSizeWithMargin
        {
            get
            {
                if (wallMounted)
                {
                    int heading = editingThisEquipment ? pendingPlacement.Heading : placement.Heading;
                    return new RoomCoordinates(hasWallMargin ? size.x + 2 : size.x, 1).GetOrientedSize(heading);
                }
                return new RoomCoordinates();
            }
        }

        bool IEquipmentActor.occupiesFloorSpace
        {
            get { return occupiesFloorSpace; }
        }

        bool IEquipmentActor.wallMounted
        {
            get { return wallMounted; }
        }

        Vector3 IEquipmentActor.shift
        {
            get { return shift; }
        }

        public Vector3 shiftRotated
        {
            // Always uses the committed placement, even while editing.
            get { return placement.GetShiftRotated(shift); }
        }

        int IEquipmentActor.estateType
        {
            get { return estateType; }
        }

        PlacementResult IEquipmentActor.placementState
        {
            get { return placementState; }
        }

        EquipmentActorDragEvent IEquipmentActor.dragEvent
        {
            // Lazily created on first access, so listeners added through the interface and
            // dragEvent.Invoke in OnDrag share the same instance.
            get { return dragEvent = dragEvent ?? new EquipmentActorDragEvent(); }
        }

        #endregion getters only

        #region pass through to monobehaviour

        int IEquipmentActor.layer
        {
            get { return gameObject.layer; }
            set { gameObject.layer = value; }
        }

        #endregion pass through to monobehaviour

        /// <summary>
        /// Copied into the pointer event by OnInitializePotentialDrag, so the owner decides per
        /// actor whether the EventSystem drag threshold applies.
        /// </summary>
        public bool useDragThreshold { get; set; }

        #endregion Inlined properties in C++ manner (getters and setters mess)

        #region Internal properties

        string IEquipmentActor.name
        {
            get { return gameObject.name; }
        }

        // Width of equipment projected to 2D room coordinates used by movement marker.
        private Vector2 size2D
        {
            get
            {
                // Uses the wall footprint for wall-mounted items. Without a room conductor it
                // returns zero, and StartEditMode then skips showing the movement marker.
                return roomConductor != null ? roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(wallMounted ? orientedWallSize : orientedSize) : Vector2.zero;
            }
        }

        bool IEquipmentActor.initiallyLocked         { get { return initiallyLocked; } }
        bool IEquipmentActor.editable                { get { return editable; } }
        bool IEquipmentActor.selectable              { get { return selectable; } }
        int IEquipmentActor.showAtLevel              { get { return showAtLevel; } }

        SkinnedMeshRenderer IEquipmentActor.skinnedMeshRenderer
        {
            get
            {
                // Returns a skinned mesh only for equipment that has an Animator and is not always
                // animated, and only if that mesh has a shared mesh. Inactive children are
                // searched too. Otherwise it returns null.
                if (!alwaysAnimated && GetComponent<Animator>() != null)
                {
                    SkinnedMeshRenderer component = transform.GetComponentInChildren<SkinnedMeshRenderer>(true);
                    if (component != null && component.sharedMesh != null)
                    {
                        return component;
                    }
                }
                return null;
            }
        }

        private IEquipmentActorSharedDataProvider SharedDataProvider
        {
            // The cast assumes that the provider handed to Init implements
            // IEquipmentActorSharedDataProvider.
            get { return (IEquipmentActorSharedDataProvider)sharedDataProvider; }
        }

        #endregion Internal properties

        #region Unity callbacks

        protected override void Awake()
        {
            base.Awake();
            if (shadowRenderer != null)
            {
                shadowNormalMPB = new MaterialPropertyBlock();
                shadowRenderer.GetPropertyBlock(shadowNormalMPB);
                // Both blocks start from the renderer's current properties, so switching between
                // them changes only ColorSelector.
                shadowNormalMPB.SetFloat("ColorSelector", 0.0f);

                shadowUsingMPB = new MaterialPropertyBlock();
                shadowRenderer.GetPropertyBlock(shadowUsingMPB);
                shadowUsingMPB.SetFloat("ColorSelector", 1.0f);

                // Starts in the "not in use" look.
                shadowRenderer.SetPropertyBlock(shadowNormalMPB);
            }
            if (roomConductor != null)
            {
                // When a conductor is already known at Awake, its coordinate mapper is refreshed
                // before the placement is derived from the transform as it was authored.
                roomConductor.coordsMapper.Update();
                placement = CalculateCurrentPlacement();
            }

            animator = gameObject.GetComponent<Animator>();
            // Lookup order: skinned mesh on self, mesh on self, skinned mesh in children, mesh in
            // children. Child searches include inactive objects.
            mainMeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
            if (mainMeshRenderer == null)
            {
                mainMeshRenderer = transform.GetComponent<MeshRenderer>();
            }
            if (mainMeshRenderer == null)
            {
                mainMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>(true);
            }
            if (mainMeshRenderer == null)
            {
                mainMeshRenderer = transform.GetComponentInChildren<MeshRenderer>(true);
            }
            currentMeshRenderer = mainMeshRenderer;
            auxRenderers = transform.GetComponentsInChildsForObjectsWithTag<Renderer>(auxRenderersTag).ToArray();
            materialsReplacement = gameObject.GetComponent<MaterialsReplacement>();

            originalLayer = gameObject.layer;

            approachingPoints = transform.GetChildsWithNamePrefix(approachPointPrefix).ToArray();
            leavingPoints = transform.GetChildsWithNamePrefix(leavingPointPrefix).ToArray();
            // Sorted by name so that tier indices follow name order.
            workingPoints = transform.GetChildsWithNamePrefix(workingPointPrefix).OrderBy((Transform t) => t.name).ToArray();
        }

        // Not available in editor.
        protected void Start()
        {
            // Outside play mode no interactable is added, so editor instances do not take part in
            // gameplay input.
            if (Application.isPlaying)
            {
                gameObject.AddComponent<EquipmentInteractable>();
            }
        }

        public override void Destroy()
        {
            // Passing true skips committing and re-adding, but it still detaches the marker and
            // clears editingThisEquipment, so the removal below can run.
            EndEditMode(true);
            if (dragEvent != null)
            {
                dragEvent.RemoveAllListeners();
            }
            if (roomConductor != null && !editingThisEquipment)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                // Clearing the conductor stops OnDestroy from removing the entry a second time.
                roomConductor = null;
            }
            base.Destroy();
        }

        // Not available in room builder mode.
        protected void OnDestroy()
        {
            // Same removal as Destroy. It is skipped when Destroy has already cleared
            // roomConductor.
            if (roomConductor != null && !editingThisEquipment)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                roomConductor = null;
            }
            // Also runs outside play mode, which is why the helper uses DestroyImmediate.
            CleanupCarpetAndSelection();
            carpetPrefab = null;
            selectionPrefab = null;
        }

        #endregion Unity callbacks

        #region IEquipmentActor

        void IEquipmentActor.Init(
            IEquipmentActorSharedDataProvider sharedDataProvider,
            int id,
            IEquipmentInfo equipmentInfo,
            RoomConductor roomConductor,
            DisplayMode displayMode,
            GameObject genericDeliveryImpostorPrefab,
            GameObject genericRepairOrLockedMarkerPrefab,
            EquipmentActorSettings actorSettings)
        {
            // Base Init runs first so that roomConductor and the display mode exist before
            // UpdateLocalTransform and UpdateVisibility need them.
            Init(sharedDataProvider, id, roomConductor, displayMode);

            this.equipmentInfo = equipmentInfo;
            estateType = equipmentInfo.estateType.id;
            this.actorSettings = actorSettings;

            placement = equipmentInfo.placement;
            // -1 means no equipment animation is selected. StartUsingEquipment then keeps the
            // static model unless alwaysAnimated is set.
            selectedEquipmentAnimation = -1;
            animationSpeed = 1.0f;
            editingThisEquipment = false;

            // Moves the transform to the stored placement. Nothing is added to the occupation map
            // here.
            UpdateLocalTransform(equipmentInfo.placement);

            NavMeshObstacle[] navMeshObstacles = GetComponentsInChildren<NavMeshObstacle>();
            NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
            // Obstacles are gathered only when the root has one. Otherwise obstacles stays null
            // and edit mode never toggles navmesh carving.
            if (navMeshObstacles != null && obstacle != null)
            {
                obstacles = new NavMeshObstacle[navMeshObstacles.Length + 1];       // Optional one and the rest.
                obstacles[0] = obstacle;
                Array.Copy(navMeshObstacles, 0, obstacles, 1, navMeshObstacles.Length);
            }

            if (animator != null)
            {
                // Rebind resets the animator's bindings. Unless the equipment is always animated,
                // the animator stays off until StartUsingEquipment.
                animator.Rebind();
                if (!alwaysAnimated)
                {
                    animator.enabled = false;
                }
            }
            // A per-prefab marker wins over the generic one. The instance starts inactive.
            if (repairOrLockedMarkerPrefab == null && genericRepairOrLockedMarkerPrefab != null)
            {
                repairOrLockedMarkerPrefab = genericRepairOrLockedMarkerPrefab;
            }
            if (repairOrLockedMarkerPrefab)
            {
                InstantiateRepairMarker();
            }
            if (deliveryImpostorPrefab == null && genericDeliveryImpostorPrefab != null)
            {
                deliveryImpostorPrefab = genericDeliveryImpostorPrefab;
            }
            if (deliveryImpostorPrefab != null)
            {
                // The impostor is created for both delivery and locked equipment, but only the
                // delivery branch below shows it.
                if (equipmentInfo.isInDelivery || equipmentInfo.isLocked)
                {
                    InstantiateDeliveryImpostor();
                }
            }

            // Only the first matching state applies: locked, then in delivery, then repairing,
            // then broken. Locked equipment gets the locked materials and the marker with the main
            // model visible. Equipment in delivery shows the impostor and hides the model.
            if (equipmentInfo.isLocked)
            {
                SetLockedEquipmentMaterials(true);
                ShowRepairOrUnlockMarker(true);
            }
            else if (equipmentInfo.isInDelivery)
            {
                ShowDeliveryImpostor(true);
                HideMainModel();
                ShowRepairOrUnlockMarker(false);
            }
            else if (equipmentInfo.isRepairing)
            {
                ShowRepairOrUnlockMarker(true);
            }
            else if (equipmentInfo.isBroken)
            {
                ((IEquipmentActor)this).SetRepairMode(true);
            }
            // Helpers are created after the state setup, and UpdateVisibility then applies the
            // display-mode layer to them too.
            InstantiateCarpetAndSelection();
            UpdateVisibility();
            UpdateAvailability();
        }

        public EquipmentPlacement CalculateCurrentPlacement()
        {
            // Derives the placement from the transform: heading from the Y rotation without
            // additionalRotation, then size and shift oriented to that heading, then the local
            // position snapped to the nearest cell. This is roughly the inverse of
            // GetLocalPositionForPlacement and needs roomConductor.
            int heading = EquipmentPlacement.GetHeadingFromDegrees((int)(rotationEuler.y % 360.0f));
            RoomCoordinates wallSize = size.GetOrientedSize(heading);
            Vector3 shiftAdjustedToHeading = EquipmentPlacement.GetShiftRotated(shift, heading);
            return new EquipmentPlacement(roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(localPosition, wallSize, shiftAdjustedToHeading), heading);
        }

        void IEquipmentActor.SetPlacement(EquipmentPlacement newPlacement)
        {
            // Equipment with an invalid size never touches the occupation map. Its branch below
            // only changes rotation, and only when the placement differs.
            if (size.IsValidSize)
            {
                CancelWrongPlacementHighlight();
                // The transform follows every request, including while a non-editable object is in
                // edit mode.
                UpdateLocalTransform(newPlacement);
                if (editingThisEquipment)
                {
                    if (editable)
                    {
                        int oldHeading = pendingPlacement.Heading;
                        // Assigned before the check, because the interface placement getter
                        // returns pendingPlacement while editing.
                        pendingPlacement = newPlacement;

                        PlacementResult oldPlacementResult = placementState;
                        placementState = roomConductor.CheckOccupationMap(this, alsoCheckConstraints: true);

                        // The marker colour and wrong-placement materials change only when the
                        // validity result changes, so they are not rebuilt on every drag step.
                        if (oldPlacementResult != placementState)
                        {
                            ToggleSelectionMarker(true, placementState.IsValid ? actorSettings.activeSelection : actorSettings.wrongPlacement, actorSettings.selectionActiveLayer);
                            SetWrongPlacementMaterials(!placementState.IsValid);
                        }

                        EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                        if (marker != null)
                        {
                            // Marker size depends only on the heading, so it is rebuilt only after
                            // a rotation. Its state is updated on every move.
                            if (oldHeading != newPlacement.Heading)
                            {
                                marker.UpdateSize(size2D, newPlacement.Heading, additionalRotation);
                            }
                            marker.UpdateState(newPlacement, size, roomConductor.RoomSize, wallMounted);
                        }
                    }
                }
                else
                {
                    // The old entry is removed with the old placementState before placement is
                    // replaced, and the new one is added afterwards.
                    roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                    placement = newPlacement;
                    this.placementState = roomConductor.AddEquipmentToOccupationMap(this);
                    if (this.placementState.IsValid && onEquipmentActorPlacementUpdated != null)
                    {
                        onEquipmentActorPlacementUpdated(id, newPlacement);
                    }
                    SetWrongPlacementMaterials(!this.placementState.IsValid);
                }
            }
            else if (newPlacement != placement)
            {
                placement = newPlacement;
                // Only the rotation is updated. The position stays where it was.
                transform.localRotation = Quaternion.Euler(0.0f, (float)newPlacement.GetHeadingDegrees(wallMounted) + additionalRotation, 0.0f);
            }
        }

        void IEquipmentActor.ResetPlacement()
        {
            // Outside edit mode the committed entry is removed from the occupation map. In edit
            // mode it was already removed by StartEditMode.
            if (roomConductor != null && size.IsValidSize && !editingThisEquipment)
            {
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
            }

            if (editable)
            {
                // Discards the pending edit and puts the transform back at the committed
                // placement.
                pendingPlacement = placement;
                UpdateLocalTransform(this.placement);
                if (editingThisEquipment)
                {
                    // While editing, the check is repeated so that the wrong-placement materials
                    // match the restored placement.
                    placementState = roomConductor.CheckOccupationMap(this, alsoCheckConstraints: true);
                    SetWrongPlacementMaterials(!placementState.IsValid);
                }
            }
        }

        public override void SetSelection(Boolean selected)
        {
            // Selecting shows the active colour on the active sorting layer and starts the pulse
            // animations. Deselecting hides the marker and cancels any tweens.
            ToggleSelectionMarker(selected, actorSettings.activeSelection, selected ? actorSettings.selectionActiveLayer : actorSettings.selectionNormalLayer, selected);
            if (currentOverheadUIIcon != null)
            {
                currentOverheadUIIcon.FrontIcon = selected;
            }
            CancelWrongPlacementHighlight();
        }

        public override void SetDisplayMode(DisplayMode displayMode)
        {
            base.SetDisplayMode(displayMode);
            UpdateVisibility();
        }

        public void UpdateAvailability()
        {
            if (equipmentInfo != null && equipmentInfo.isStatic && showAtLevel > 0)
            {
                // Only static equipment with a level filter is affected. The whole GameObject is
                // activated or deactivated according to the level requirement.
                gameObject.SetActive(equipmentInfo.meetsLevelRequirement);
            }
        }

        public void GetLocalPositionForPlacement(EquipmentPlacement placement, out Vector3 position, out Quaternion rotation)
        {
            // The heading in degrees also depends on wallMounted. The shift is rotated by it
            // before alignment, and the model rotation adds additionalRotation.
            int heading = placement.GetHeadingDegrees(wallMounted);
            Quaternion heightRotation = Quaternion.Euler(0.0f, heading, 0.0f);
            position = roomConductor.coordsMapper.AlignPositionFromRoomCooordinates(placement.Position, size.GetOrientedSize(placement.Heading), heightRotation * shift);
            rotation = Quaternion.Euler(0.0f, (float)heading + additionalRotation, 0.0f);
        }

        void IEquipmentActor.SetEditMode(Boolean editMode, Boolean editThisObject)
        {
            if (editMode)
            {
                // The object being edited enters edit mode and shows the active colour and layers.
                // Every other object ends any edit of its own and shows the inactive colour.
                if (editThisObject)
                {
                    StartEditMode();
                }
                else
                {
                    EndEditMode(); // just save in case i was editing something?
                }
                ToggleSelectionMarker(true, editThisObject ? actorSettings.activeSelection : actorSettings.inactiveSelection, editThisObject ? actorSettings.selectionActiveLayer : actorSettings.selectionNormalLayer, editThisObject);
                if (carpet != null)
                {
                    carpet.SetSpriteRenderersSortingLayer(editThisObject ? actorSettings.carpetsActiveLayer : actorSettings.carpetsNormalLayer);
                }
            }
            else
            {
                // Leaving edit mode commits or reverts this object's edit, then hides its marker
                // and returns its carpet to the normal sorting layer.
                if (editingThisEquipment)
                {
                    EndEditMode();
                }
                ToggleSelectionMarker(false, actorSettings.activeSelection, actorSettings.selectionNormalLayer);
                if (carpet != null)
                {
                    carpet.SetSpriteRenderersSortingLayer(actorSettings.carpetsNormalLayer);
                } 
            }
        }

        NavigationPoint IEquipmentActor.StartUsingEquipment(Transform characterTransform, int exerciseTier)
        {
            workingCharacterTransform = characterTransform;
            workingCharacterExerciseTier = exerciseTier;

            if (animator != null)
            {
                // A switch to the impostor still pending from the last use is stopped, so it
                // cannot turn the animator off during this exercise.
                if (switchToImpostorJob != null)
                {
                    StopCoroutine(switchToImpostorJob);
                    switchToImpostorJob = null;
                }

                bool useAnimatedModel = selectedEquipmentAnimation >= 0;
                animator.enabled = true;
                // Sets the exercise-speed parameter straight to 1 rather than tweening it.
                ChangeExerciseSpeed(1);
                animator.SetInteger(SharedDataProvider.animationSelectorParameterHash, selectedEquipmentAnimation);
                // The selector is written first. For static use the animator is then turned off
                // unless the equipment is always animated.
                if (!alwaysAnimated && !useAnimatedModel)
                {
                    animator.enabled = false;
                }
                animator.speed = animationSpeed;

                // Toggle renderers if impostor renderer exists or set it if not.
                if (impostorMeshRenderer != null)
                {
                    // Renderers are swapped only when an impostor renderer exists. The animated
                    // mesh is shown only when an animation is selected.
                    mainMeshRenderer.enabled = useAnimatedModel;
                    impostorMeshRenderer.enabled = !useAnimatedModel;
                    currentMeshRenderer = useAnimatedModel ? mainMeshRenderer : impostorMeshRenderer;
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.SetPropertyBlock(shadowUsingMPB);
            }

            // The character is sent to the working point for its tier, or to the equipment's own
            // transform when there are no working points.
            return GetWorkingPoint(exerciseTier);
        }

        void IEquipmentActor.StopUsingEquipment()
        {
            workingCharacterTransform = null;
            lastClosestApproachingPoint = null;
            if (animator != null)
            {
                // Writing -1 to the selector returns the animator to idle. It stays enabled until
                // the delayed switch turns it off.
                animator.SetInteger(SharedDataProvider.animationSelectorParameterHash, -1);
                animator.speed = 1.0f;

                if (impostorMeshRenderer != null)
                {
                    if (switchToImpostorJob != null)
                    {
                        StopCoroutine(switchToImpostorJob);
                        switchToImpostorJob = null;
                    }

                    // The switch is scheduled only when an impostor renderer exists. Any earlier
                    // scheduled switch is replaced.
                    switchToImpostorJob = SwitchToImpostorJob();
                    StartCoroutine(switchToImpostorJob);
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.SetPropertyBlock(shadowNormalMPB);
            }
        }

        void IEquipmentActor.SetRepairMode(Boolean repair)
        {
            ShowRepairOrUnlockMarker(repair);
        }

        void IEquipmentActor.StartedUnlocking()
        {
            // Unlocking restores the normal materials and hides the lock marker.
            SetLockedEquipmentMaterials(false);
            ShowRepairOrUnlockMarker(false);
        }

        void IEquipmentActor.SetWrongPlacementHighlight(float resetTime)
        {
            // The red marker is forced on only if it is currently hidden. A marker that is already
            // visible keeps its colour, while the materials still change.
            if (selectionMarker != null && !selectionMarker.activeSelf)
            {
                ToggleSelectionMarker(true, actorSettings.wrongPlacement, actorSettings.selectionNormalLayer);
            }
            SetWrongPlacementMaterials(true);
            // Only one reset job runs at a time. Further calls while it is pending do not extend
            // the reset time.
            if (wrongPlacementHighlightJob == null)
            {
                wrongPlacementHighlightJob = WrongPlacementHighlightJob(resetTime);
                StartCoroutine(wrongPlacementHighlightJob);
            }
        }

        NavigationPoint IEquipmentActor.GetLeavingPoint(Vector3 fromPosition, int areaMask)
        {
            Vector2 sizeIn2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            // The search radius is the footprint's diagonal in world units. For example, a size
            // converted to (3,4) gives a radius of 5.
            float maxSearchRadius = Mathf.Sqrt(sizeIn2D.x * sizeIn2D.x + sizeIn2D.y * sizeIn2D.y);

            Vector3 candidateHitPosition;

            if (leavingPoints != null && leavingPoints.Length > 0)
            {
                // Leaving points come first and keep their own rotation.
                Transform closestLeavingPoint = GetClosestTransformPoint(leavingPoints, fromPosition, maxSearchRadius, areaMask, out candidateHitPosition);

                if (closestLeavingPoint != null)
                {
                    return new NavigationPoint(candidateHitPosition, closestLeavingPoint.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            if (approachingPoints != null && approachingPoints.Length > 0)
            {
                Transform closestApproachingPoint = GetClosestTransformPoint(approachingPoints, fromPosition, maxSearchRadius, areaMask, out candidateHitPosition);

                if (closestApproachingPoint != null)
                {
                    // Approach points are the next fallback. They are turned around (reverse
                    // forward) so the character faces away from the equipment.
                    Quaternion rotation = Quaternion.LookRotation(-closestApproachingPoint.forward);
                    return new NavigationPoint(candidateHitPosition, rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            Vector3 generalPoint = transform.position;
            NavMeshHit hit;

            // The last fallback is the equipment position, moved onto the navmesh when a sample is
            // found within the radius, with the equipment's rotation.
            if (NavMesh.SamplePosition(transform.position, out hit, maxSearchRadius, areaMask))
            {
                generalPoint = hit.position;
            }

            return new NavigationPoint(generalPoint, transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
        }
        
        NavigationPoint IEquipmentActor.GetClosestApproachingPoint(Vector3 fromPosition, int areaMask, int exerciseTier)
        {
            Vector2 sizeIn2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            float maxSearchRadius = Mathf.Sqrt(sizeIn2D.x * sizeIn2D.x + sizeIn2D.y * sizeIn2D.y);

            Vector3 candidateHitPosition;
            NavMeshHit hit;
            
            // when exerciseTier is greater than 0, and working point are provided in the object, they are used as navigation targets
            if (exerciseTier > 0 && workingPoints != null && workingPoints.Length > 1)
            {
                // This branch needs at least two working points. The tier's working point is moved
                // onto the navmesh when possible and cached as the last approach point.
                NavigationPoint workingPoint = GetWorkingPoint(exerciseTier);

                if (NavMesh.SamplePosition(workingPoint.position, out hit, maxSearchRadius, areaMask))
                {
                    workingPoint.position = hit.position;
                }

                lastClosestApproachingPoint = workingPoint;
                return workingPoint;
            }


            // approaching points have priority over general point, used in cases where equipment isn't the location it's used in
            if (approachingPoints != null && approachingPoints.Length > 0)
            {
                // Sorting by distance matters because GetClosestTransformPoint stops at the first
                // point lying within one cell of the navmesh. That point is then the nearest such
                // point to the caller.
                Transform closestApproachingPoint = GetClosestTransformPoint(approachingPoints.OrderBy((Transform p) => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchRadius, areaMask, out candidateHitPosition);

                if (closestApproachingPoint != null)
                {
                    // making sure navigation point has facing direction towards equipment
                    lastClosestApproachingPoint = new NavigationPoint(candidateHitPosition, closestApproachingPoint.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                    return (NavigationPoint)lastClosestApproachingPoint;
                }
            }


            // Without usable approach points, the target is the caller's position clamped to the
            // equipment's footprint rectangle.
            Vector3 generalPointInside = GetClosestPerimeterPosition(fromPosition);

            // place the point in a navmesh if possible
            if (NavMesh.SamplePosition(generalPointInside, out hit, maxSearchRadius, areaMask))
            {
                generalPointInside = hit.position;
            }

            // The rotation points from the equipment centre out to the chosen point.
            var rotation = Quaternion.LookRotation((generalPointInside - transform.position).normalized, Vector3.up);
            lastClosestApproachingPoint = new NavigationPoint(generalPointInside, rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
            return (NavigationPoint)lastClosestApproachingPoint;
        }

        NavigationPoint IEquipmentActor.GetClosestNavigationPoint(Vector3 fromPosition, int areaMask, string namePrefix)
        {
            Vector2 sizeIn2D = roomConductor.coordsMapper.ConvertPosition2DFromRoomCooordinates(size);
            float maxSearchRadius = Mathf.Sqrt(sizeIn2D.x * sizeIn2D.x + sizeIn2D.y * sizeIn2D.y);

            NavMeshHit hit;
            Vector3 candidateHitPosition;

            // Children with the caller-supplied prefix are searched first. If none match or none
            // reach the navmesh, the standard approach-point and perimeter fallbacks follow.
            var personalizedPoints = transform.GetChildsWithNamePrefix(namePrefix);

            // Looking for personalized navigation points
            if (personalizedPoints != null)
            {
                // Results from this personalized branch and from the perimeter fallback are not
                // cached. Only the approach-point branch updates lastClosestApproachingPoint.
                Transform closestPersonalizedPoint = GetClosestTransformPoint(personalizedPoints.OrderBy((Transform p) => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchRadius, areaMask, out candidateHitPosition);

                if (closestPersonalizedPoint != null)
                {
                    return new NavigationPoint(candidateHitPosition, closestPersonalizedPoint.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                }
            }

            // Approaching points have priority over general point, used in cases where equipment isn't the location it's used in
            if (approachingPoints != null && approachingPoints.Length > 0)
            {
                Transform closestApproachingPoint = GetClosestTransformPoint(approachingPoints.OrderBy((Transform p) => Vector3.Distance(fromPosition, p.position)), fromPosition, maxSearchRadius, areaMask, out candidateHitPosition);

                if (closestApproachingPoint != null)
                {
                    // making sure navigation point has facing direction towards equipment
                    lastClosestApproachingPoint = new NavigationPoint(candidateHitPosition, closestApproachingPoint.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
                    return (NavigationPoint)lastClosestApproachingPoint;
                }
            }


            Vector3 generalPointInside = GetClosestPerimeterPosition(fromPosition);

            // place the point in a navmesh if possible
            if (NavMesh.SamplePosition(generalPointInside, out hit, maxSearchRadius, areaMask))
            {
                generalPointInside = hit.position;
            }

            var rotation = Quaternion.LookRotation((generalPointInside - transform.position).normalized, Vector3.up);
            return new NavigationPoint(generalPointInside, rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
        }

        NavigationPoint? IEquipmentActor.GetLastClosestApproachingPoint()
        {
            return lastClosestApproachingPoint;
        }

        public void ChangeExerciseSpeed(float speed)
        {
            if (animator)
            {
                string exerciseSpeed = "ExerciseSpeed";

                // A speed of 1 is applied at once. Any other value is tweened over one second from
                // the current parameter value. For example, going from 1 to 2 ramps up over that
                // second.
                if (speed == 1)
                {
                    animator.SetFloat(exerciseSpeed, 1);
                }
                else
                {
                    float initial = animator.GetFloat(exerciseSpeed);

                    DOTween.To(() => initial, value => animator.SetFloat(exerciseSpeed, value), speed, 1f);
                };
            }
        }

        #endregion IEquipmentActor

        #region IEquipmentActorEvents

        void IEquipmentActorEvents.OnAssemblyStarted()
        {
            // Assembly states keep the delivery impostor visible and the main model hidden, then
            // forward the event to handlers on the impostor instance.
            ShowDeliveryImpostor(true);
            ShowRepairOrUnlockMarker(false);
            HideMainModel();

            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (IEquipmentActorEvents target, BaseEventData eventData) =>
                {
                    target.OnAssemblyStarted();
                });
            }
        }

        void IEquipmentActorEvents.OnAssemblyComplete()
        {
            ShowDeliveryImpostor(true);
            ShowRepairOrUnlockMarker(false);
            HideMainModel();

            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (IEquipmentActorEvents target, BaseEventData eventData) =>
                {
                    target.OnAssemblyComplete();
                });
            }

        }

        void IEquipmentActorEvents.OnAssemblyCompleteConfirmed()
        {
            // The impostor is removed and the main model shown again once assembly is confirmed.
            CleanupDeliveryImpostor();
            ShowRepairOrUnlockMarker(false);
            ShowMainModel();

            if (deliveryImpostorInstance != null)
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(deliveryImpostorInstance, null, (IEquipmentActorEvents target, BaseEventData eventData) =>
                {
                    target.OnAssemblyCompleteConfirmed();
                });
            }
        }

        void IEquipmentActorEvents.OnUpgraded(UpgradeEventData eventData)
        {
            // The scale and jump pulses each play out and back once. They are skipped while any
            // tween is running on the object, so they do not stack.
            if (!LeanTween.isTweening(gameObject))
            {
                LeanTween.scale(gameObject, actorSettings.upgradePingScale, actorSettings.upgradePingTime).setEase(actorSettings.upgradePingEaseType).setLoopPingPong(1);
                LeanTween.moveLocal(gameObject, gameObject.transform.localPosition + actorSettings.upgradePingJump, actorSettings.upgradePingJumpTime).setEase(actorSettings.upgradePingJumpEaseType).setLoopPingPong(1);
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // Runs before a drag starts, so this actor's useDragThreshold setting takes effect for
            // that gesture.
            eventData.useDragThreshold = useDragThreshold;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (dragEvent != null)
            {
                dragEvent.Invoke(id, eventData);
            }
        }

        #endregion IEquipmentActorEvents

        #region Internal helpers

        private IEnumerator SwitchToImpostorJob()
        {
            yield return new WaitForSeconds(impostorCooldownTime);
            animator.enabled = false;
            // The impostor copies the main renderer's current enabled state, so a model hidden for
            // delivery stays hidden after the swap.
            impostorMeshRenderer.enabled = mainMeshRenderer.enabled;
            mainMeshRenderer.enabled = false;
            currentMeshRenderer = impostorMeshRenderer;
            switchToImpostorJob = null;
        }

        private IEnumerator WrongPlacementHighlightJob(float resetTime)
        {
            // A non-positive reset time clears the highlight after one frame.
            if (resetTime > 0.0f)
            {
                yield return new WaitForSeconds(resetTime);
            }
            else
            {
                yield return null;
            }
            CancelWrongPlacementHighlight();
        }

        private void CancelWrongPlacementHighlight()
        {
            // Only acts while a job is pending. The coroutine itself is not stopped; when it
            // finishes it calls this method again, which does nothing if the reference is already
            // null.
            if (wrongPlacementHighlightJob != null)
            {
                if (selectionMarker != null && selectionMarker.activeSelf)
                {
                    ToggleSelectionMarker(false, actorSettings.activeSelection, actorSettings.selectionNormalLayer);
                }
                SetWrongPlacementMaterials(false);
                wrongPlacementHighlightJob = null;
            }
        }

        // Returns working point for current exercising tier.
        private NavigationPoint GetWorkingPoint(int exerciseTier)
        {
            if (workingPoints != null && workingPoints.Length > 0)
            {
                // Tier is 1-based and clamped. Tier 0 uses index 0, and tier 5 with three points
                // uses index 2.
                int index = Mathf.Clamp(exerciseTier - 1, 0, workingPoints.Length - 1);
                Transform workTransform = workingPoints[index];
                return new NavigationPoint(workTransform.transform.position, workTransform.transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
            }
            else
            {
                // Without working points, the equipment's own transform is the working spot.
                return new NavigationPoint(transform.position, transform.rotation, exerciseMovementTransitionTime, exerciseRotationTransitionTime);
            }
        }

        private Transform GetClosestTransformPoint(IEnumerable<Transform> points, Vector3 fromPosition, float maxSearchDistance, int areaMask, out Vector3 candidateHitPosition)
        {
            // fromPosition is not read here. Callers that want the nearest point first pass the
            // points already sorted by distance from it.
            candidateHitPosition = new Vector3();
            float closestDistance = Single.MaxValue;
            Transform closestTransform = null;

            if (points != null)
            {
                foreach (Transform t in points)
                {
                    NavMeshHit hit;
                    // hit.distance is the gap between the child point and the navmesh. The
                    // smallest gap so far wins, and the loop stops early at the first point within
                    // one cell. The method returns null if no point can be sampled.
                    if (NavMesh.SamplePosition(t.position, out hit, maxSearchDistance, areaMask) && hit.distance < closestDistance)
                    {
                        closestTransform = t;
                        candidateHitPosition = hit.position;

                        // return the first matching which is in close proximity to point.
                        if (hit.distance <= roomConductor.coordsMapper.cellSize)
                        {
                            break;
                        }
                    }
                }
            }
            return closestTransform;
        }

        private Vector3 GetClosestPerimeterPosition(Vector3 fromPosition)
        {
            // The height comes from the equipment position. Only x and z are clamped.
            Vector3 closestPoint = transform.position;

            // equipment position
            Vector3 p1 = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(placement.Position);
            
            // calculation of 'diagonal' position in world space
            Vector3 p2 = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(placement.Position + orientedSize);

            // from room conductor respective siding walls
            Vector3 r1 = roomConductor.roomObject.transform.position + p1;
            // The room object's world position is added to both corners, but not its rotation. The
            // corners are then sorted per axis because headings can reverse their order.
            Vector3 r2 = roomConductor.roomObject.transform.position + p2;
            // make sure x and z siding walls are in the right order
            float rMaxX = (r1.x < r2.x) ? r2.x : r1.x;
            float rMinX = (r1.x < r2.x) ? r1.x : r2.x;
            float rMaxZ = (r1.z < r2.z) ? r2.z : r1.z;
            float rMinZ = (r1.z < r2.z) ? r1.z : r2.z;
            
            // find the closest clamped point position applied to x and z
            closestPoint.x = Math.Max(rMinX, Math.Min(fromPosition.x, rMaxX));
            closestPoint.z = Math.Max(rMinZ, Math.Min(fromPosition.z, rMaxZ)); 

            return closestPoint;
        }

        // Selects equipment state for editing.
        private void StartEditMode()
        {
            // A pending highlight is cleared before the early return, so calling this again while
            // editing still resets it.
            CancelWrongPlacementHighlight();
            if (editingThisEquipment)
            {
                return;
            }

            if (editable)
            {
                // The committed entry leaves the occupation map so the equipment does not collide
                // with itself during the checks. Navmesh obstacles are turned off so they do not
                // block paths while it moves.
                roomConductor.RemoveEquipmentFromOccupationMap(ref placementState);
                SetObstaclesState(false);
                EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                if (marker != null)
                {
                    Vector2 equipmentSize = size2D;
                    if (equipmentSize != Vector2.zero)
                    {
                        // The shared movement marker is parented to this equipment and sized to
                        // it. It is shown only when size2D is not zero.
                        marker.transform.SetParent(transform, false);
                        marker.UpdateSize(equipmentSize, placement.Heading, additionalRotation);
                        marker.UpdateState(placement, size, roomConductor.RoomSize, wallMounted);
                        marker.gameObject.SetActive(true);
                    }
                }
                placementState = roomConductor.CheckOccupationMap(this, alsoCheckConstraints: true);
                SetWrongPlacementMaterials(!placementState.IsValid);
                // Editing starts from the committed placement.
                pendingPlacement = placement;
            }
            editingThisEquipment = true;
        }

        // Ends editing equipment state by saving last state and placement and clears helpers.
        private void EndEditMode(bool destroying = false)
        {
            // Returns early when not editing, so extra calls from SetEditMode or Destroy are
            // harmless.
            if (!editingThisEquipment)
            {
                return;
            }

            if (!destroying && editable)
            {
                // A valid pending placement is committed. An invalid one is dropped and the object
                // goes back to the committed placement before it is re-added to the map.
                if (roomConductor.CheckOccupationMap(this, alsoCheckConstraints: true).IsValid)
                {
                    placement = pendingPlacement;
                }
                else
                {
                    pendingPlacement = placement;
                }

                UpdateLocalTransform(placement);
                this.placementState = roomConductor.AddEquipmentToOccupationMap(this);
                SetWrongPlacementMaterials(!this.placementState.IsValid);
                // Navmesh obstacles are turned back on only on this commit path. When destroying
                // they stay off.
                SetObstaclesState(true);
            }

            if (editable)
            {
                EquipmentMovementMarker marker = SharedDataProvider.movementMarker;
                if (marker != null)
                {
                    // The shared marker is detached and hidden, so destroying this object does not
                    // take the marker with it.
                    marker.transform.SetParent(null, false);
                    marker.gameObject.SetActive(false);
                }
            }

            editingThisEquipment = false;

            if (!destroying)
            {
                // The event fires only for a valid state. For non-editable objects this is the
                // state from before editing.
                if (placementState.IsValid)
                {
                    @onEquipmentActorPlacementUpdated?.Invoke(id, placement);
                }
            }
        }

        private void CleanupCarpetAndSelection()
        {
            // Each field is cleared before its object is unparented and destroyed.
            // DestroyImmediate removes the objects at once, which also works outside play mode.
            if (carpet != null)
            {
                GameObject carpetInstance = carpet;
                carpet = null;
                carpetInstance.transform.SetParent(null);
                DestroyImmediate(carpetInstance);
            }

            if (selectionMarker != null)
            {
                GameObject selectionMarkerInstance = selectionMarker;
                selectionMarker = null;
                selectionMarkerInstance.transform.SetParent(null);
                DestroyImmediate(selectionMarkerInstance);
            }
        }

        // Adds extra game objects that are parented to equtipment actor.
        private void InstantiateCarpetAndSelection()
        {
            // Each helper is created only if it is missing and has a prefab, so calling this again
            // does not duplicate them.
            if (carpet == null && carpetPrefab != null)
            {
                
                carpet = Instantiate(carpetPrefab) as GameObject;
                carpet.transform.SetParent(transform, false);
                carpet.SetSpriteRenderersSortingLayer(actorSettings.carpetsNormalLayer);
            }

            if (selectionMarker == null && selectionPrefab != null)
            {
                selectionMarker = Instantiate(selectionPrefab) as GameObject;
                // The selection marker starts visible only in the editor outside play mode. At
                // runtime it waits for ToggleSelectionMarker.
                selectionMarker.SetActive(Application.isEditor && !Application.isPlaying);
                selectionMarker.transform.SetParent(transform, false);
            }
            UpdateCarpetAndSelectionMarkerTransform();
        }

        private void ShowRepairOrUnlockMarker(bool show)
        {
            // Both show helpers do nothing when no instance was created.
            if (repairOrLockedMarkerInstance != null)
            {
                repairOrLockedMarkerInstance.SetActive(show);
            }
        }

        private void ShowDeliveryImpostor(bool show)
        {
            if (deliveryImpostorInstance != null)
            {
                deliveryImpostorInstance.SetActive(show);
            }
        }

        private void OnSecondaryPointerClick(PointerEventData eventData)
        {
            // These handlers forward pointer events to the base class events, tagged with this
            // actor's id.
            pointerClickEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryPointerDown(PointerEventData eventData)
        {
            pointerDownEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryPointerUp(PointerEventData eventData)
        {
            pointerUpEvent?.Invoke(id, eventData);
        }

        private void OnSecondaryDrag(PointerEventData eventData)
        {
            dragEvent?.Invoke(id, eventData);
        }

        private void ToggleSelectionMarker(bool state, Color color, int sortingLayer, bool animated = false)
        {
            if (selectionMarker != null)
            {
                if (state)
                {
                    // Every sprite under the marker gets the colour and sorting layer before the
                    // marker is activated.
                    SpriteRenderer[] renderers = selectionMarker.GetComponentsInChildren<SpriteRenderer>();
                    if (renderers != null)
                    {
                        foreach (var renderer in renderers)
                        {
                            renderer.color = color;
                            renderer.sortingLayerID = sortingLayer;
                        }
                    }
                    selectionMarker.SetActive(true);

                    if (animated && !LeanTween.isTweening(selectionMarker))
                    {
                        // The marker's scale pulse loops until hiding cancels it and resets the
                        // scale to one.
                        LeanTween.scale(selectionMarker, actorSettings.selectionMarkerScale, actorSettings.selectionMarkerScaleTime).setEase(actorSettings.selectionMarkerEaseType).setLoopPingPong();
                    }
                }
                else
                {
                    LeanTween.cancel(selectionMarker);
                    selectionMarker.transform.localScale = Vector3.one;
                    selectionMarker.SetActive(false);
                }
            }

            if (state)
            {
                // When animated, the equipment itself also pulses once.
                if (animated && !LeanTween.isTweening(gameObject))
                {
                    LeanTween.scale(gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime).setEase(actorSettings.selectionPingEaseType).setLoopPingPong(1);
                }
            }
            else
            {
                if (LeanTween.isTweening(gameObject))
                {
                    // Hiding cancels every tween on the equipment, including an upgrade pulse, and
                    // resets its scale to one.
                    LeanTween.cancel(gameObject);
                    transform.localScale = Vector3.one;
                }
            }
        }

        private void SetWrongPlacementMaterials(bool set)
        {
            // Does nothing without a MaterialsReplacement component, without settings, or when the
            // policy tag is empty. Otherwise it swaps to the tagged policy or back.
            if (materialsReplacement != null && actorSettings != null && actorSettings.wrongPlacementMaterialPolicyTag != String.Empty)
            {
                if (set)
                {
                    materialsReplacement.ReplaceMaterials(actorSettings.wrongPlacementMaterialPolicyTag, actorSettings.defaultMaterialReplacementPolicy);
                }
                else
                {
                    materialsReplacement.ResetBackMaterials(actorSettings.wrongPlacementMaterialPolicyTag);
                }
            }
        }

        private void SetLockedEquipmentMaterials(bool set)
        {
            // Same pattern for the locked-equipment tag.
            if (materialsReplacement != null && actorSettings.lockedEquipmentMaterialPolicyTag != String.Empty)
            {
                if (set)
                {
                    materialsReplacement.ReplaceMaterials(actorSettings.lockedEquipmentMaterialPolicyTag, actorSettings.defaultMaterialReplacementPolicy);
                }
                else
                {
                    materialsReplacement.ResetBackMaterials(actorSettings.lockedEquipmentMaterialPolicyTag);
                }
            }
        }

        private void SetObstaclesState(bool enabled)
        {
            if (obstacles != null)
            {
                foreach (var o in obstacles)
                {
                    // Every collected obstacle gets the same enabled state.
                    o.enabled = enabled;
                }
            }
        }

        /// <summary>
        /// Updates default transform settings for given placement.
        /// </summary>
        private void UpdateLocalTransform(EquipmentPlacement placement)
        {
            // Does nothing until a room conductor exists. The carpet and marker are re-aligned
            // after each move.
            if (roomConductor != null)
            {
                Vector3 position;
                Quaternion rotation;
                GetLocalPositionForPlacement(placement, out position, out rotation);
                transform.localPosition = position;
                transform.localRotation = rotation;
                if (workingCharacterTransform != null)
                {
                    // An exercising character is moved with the equipment so it stays on the
                    // working point.
                    NavigationPoint workingPoint = GetWorkingPoint(workingCharacterExerciseTier);
                    workingCharacterTransform.position = workingPoint.position;
                    workingCharacterTransform.rotation = workingPoint.rotation;
                }
                UpdateCarpetAndSelectionMarkerTransform();
            }
        }

        // Updates default transform settings for extra-equipment - carpet and selectors.
        private void UpdateCarpetAndSelectionMarkerTransform()
        {
            if (carpet != null || selectionMarker != null)
            {
                // Carpet and marker are counter-rotated by additionalRotation so they line up with
                // the grid rather than the rotated model.
                var rotation = Quaternion.Euler(0.0f, -additionalRotation, 0.0f);
                var pos = Vector3.zero;
                if (shift != Vector3.zero)
                {
                    // The converted shift is subtracted so the helpers sit on the footprint rather
                    // than on the shifted model pivot, and carpetAndMarkersShift is then added.
                    pos -= roomConductor.coordsMapper.ConvertPositionFromLogic(rotation * shift);
                }
                if (carpetAndMarkersShift != Vector3.zero)
                {
                    pos += rotation * carpetAndMarkersShift;
                }
                if (carpet != null)
                {
                    carpet.transform.localRotation = rotation;
                    carpet.transform.localPosition = pos;
                }
                if (selectionMarker != null)
                {
                    selectionMarker.transform.localRotation = rotation;
                    selectionMarker.transform.localPosition = pos;
                }
            }
        }

        private void InstantiateDeliveryImpostor()
        {
            if (deliveryImpostorPrefab != null && deliveryImpostorInstance == null)
            {
                // The instance is parented at the local origin and starts inactive until
                // ShowDeliveryImpostor turns it on.
                deliveryImpostorInstance = Instantiate(deliveryImpostorPrefab) as GameObject;
                deliveryImpostorInstance.transform.SetParent(transform, false);
                deliveryImpostorInstance.transform.localPosition = Vector3.zero;
                deliveryImpostorInstance.SetActive(false);
            }
        }

        private void InstantiateRepairMarker()
        {
            if (repairOrLockedMarkerPrefab != null && repairOrLockedMarkerInstance == null)
            {
                // Same setup as the impostor. The marker stays inactive until
                // ShowRepairOrUnlockMarker turns it on.
                repairOrLockedMarkerInstance = Instantiate(repairOrLockedMarkerPrefab) as GameObject;
                repairOrLockedMarkerInstance.transform.SetParent(transform, false);
                repairOrLockedMarkerInstance.transform.localPosition = Vector3.zero;
                repairOrLockedMarkerInstance.SetActive(false);
            }
        }

        private void CleanupDeliveryImpostor()
        {
            if (deliveryImpostorInstance != null)
            {
                // The instance is unparented before the deferred Destroy, and the field is cleared
                // straight away.
                deliveryImpostorInstance.transform.SetParent(null);
                Destroy(deliveryImpostorInstance);
                deliveryImpostorInstance = null;
            }
        }

        // Hides all visible meshes of object.
        private void HideMainModel()
        {
            // The main renderer is disabled even when the impostor is current, so neither mesh
            // stays visible. The shadow object is deactivated too.
            currentMeshRenderer.enabled = false;
            mainMeshRenderer.enabled = false;
            if (auxRenderers != null)
            {
                foreach (Renderer renderer in auxRenderers)
                {
                    renderer.enabled = false;
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.gameObject.SetActive(false);
            }
        }

        // Shows all visible meshes of object.
        private void ShowMainModel()
        {
            // Only the current renderer is re-enabled, so an idle impostor stays in place of the
            // animated mesh.
            currentMeshRenderer.enabled = true;
            if (auxRenderers != null)
            {
                foreach (Renderer renderer in auxRenderers)
                {
                    renderer.enabled = true;
                }
            }

            if (shadowRenderer != null)
            {
                shadowRenderer.gameObject.SetActive(true);
            }
        }

        private void UpdateVisibility()
        {
            // Doors are never moved to another layer.
            if (equipmentInfo != null && equipmentInfo.estateType.itemType != EstateType.Subtype.Door)
            {
                // Hidden mode uses the "Hidden" layer; any other mode restores the layer recorded
                // in Awake.
                var layer = displayMode == DisplayMode.Hidden ? LayerMask.NameToLayer("Hidden") : originalLayer;
                var oldLayer = gameObject.layer;

                gameObject.layer = layer;

                foreach (Transform t in transform)
                {
                    // Only children that shared the root's previous layer are re-layered,
                    // recursively. Children on other layers keep them.
                    if (t.gameObject.layer == oldLayer)
                    {
                        t.SetLayerRecursive(layer);
                    }
                }
            }
        }

        #endregion Internal helpers
    }
}
