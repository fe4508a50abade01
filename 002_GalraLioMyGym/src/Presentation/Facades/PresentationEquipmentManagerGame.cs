/*
 * Runs equipment interaction while the game module is active: selecting equipment by click,
 * showing an overhead icon for each equipment state, and a long-press that moves into placement
 * editing where the player drags, rotates, confirms, cancels or sells a piece. The view forwards
 * player actions to `logic` as requests, and `logic` drives the view back through the internal
 * On...Event methods and the base selection events. During editing, `pendingEquipment`,
 * `editingEquipment`, `movingEquipment` and `editPreparationCoroutine` act as one shared state
 * machine that each handler checks before acting. Buying or unlocking equipment runs through a
 * preview: `EquipmentStartPreviewModeRequest` stores a callback, and confirm or cancel later calls
 * it once with the chosen placement or null. `Awake` and `Start` subscribe to providers, HUD
 * panels, the camera and ad events, and `OnDestroy` unsubscribes them and restores the global drag
 * threshold.
 */
using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Events;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades
{
    /// <summary>
    /// A press moves the manager from idle, to preparing (`editPreparationCoroutine` running), to
    /// editing (`editingEquipment` set), and to moving while a drag is in progress
    /// (`movingEquipment` true). In preview mode `pendingEquipment` and `editingEquipment` refer to
    /// the same actor.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Game")]
    // Notes: handle equipment selection and editing while within Game module 
    public class PresentationEquipmentManagerGame : PresentationEquipmentManagerBase
    {
        #region Tooltip messages
        /// <summary>
        /// First wait in `PrepareToEditJob`. Releasing the pointer, a camera move beyond its
        /// threshold, or a second touch during this wait stops the job before anything is shown.
        /// </summary>
        [Tooltip("Time to prepare to editing equipment when pressing on it (show grid and spinner), in seconds.")]
        public float startPrepareEditTime = 0.8f;
        /// <summary>
        /// Second wait, which begins after the grid and spinner appear. With the defaults of 0.8
        /// and 0.8, the press must be held for 1.6 seconds in total before `EditEquipmentRequest`
        /// is sent.
        /// </summary>
        [Tooltip("Time to start editing equipment when pressing on it, in seconds from 'Start Prepare Edit Time'.")]
        public float startEditTime = 0.8f;
        #endregion

        #region Overhead UI
        [Header("Overhead UI")]
        public OverheadIconInstanceHolderTransform spinningWheelOverheadIcon = new OverheadIconInstanceHolderTransform();
        /// <summary>
        /// A single shared instance that `SetEditMode` moves from actor to actor. Its cancel,
        /// confirm, rotate and sell listeners are replaced for each candidate, and an actor's icon
        /// is compared against `equipmentPlacementIcon.icon` to decide whether to remove it.
        /// </summary>
        public EquipmentPlacementIcon.Holder equipmentPlacementIcon = new EquipmentPlacementIcon.Holder();
        #endregion

        #region Equipment editing settings
        [Header("Equipment editing")]
        public LayerMask equipmentEditingRaycastMask;
        /// <summary>
        /// Mask put on the press raycaster for the duration of a placement drag.
        /// </summary>
        public LayerMask equipmentMovementRaycastMask;
        /// <summary>
        /// Drag events are ignored while the pointer hovers any object on these layers. The test is
        /// `(1 &lt;&lt; layer) &amp; mask`; for example, an object on layer 5 is matched when bit
        /// 32 is set in the mask.
        /// </summary>
        public LayerMask ignoreMovementOverLayers;
        /// <summary>
        /// Resolved to `equipmentMovementLayerIdx` in `Awake`. A null or empty name leaves the
        /// index at -1.
        /// </summary>
        public string equipmentMovementLayerName;
        /// <summary>
        /// Instantiated once in `Awake` into `movementMarkerInstance`. It is kept inactive under
        /// this transform and hidden again whenever edit mode ends.
        /// </summary>
        public EquipmentMovementMarker movementMarkerPrefab;
        /// <summary>
        /// `EventSystem` pixel drag threshold used while in edit mode. The value it replaces is
        /// kept in `standardDragThreshold` and restored on leaving edit mode or on destroy.
        /// </summary>
        public int editModeDragThreshold = 5;
        #endregion

        #region Grid settings
        [Header("Grid settings")]
        public Color gridHiddenColor;
        /// <summary>
        /// Grid color set on the room when an editable candidate enters edit mode, and the target
        /// of the long-press grid animation.
        /// </summary>
        public Color gridActiveColor;
        /// <summary>
        /// Duration passed to `RoomConductor.AnimateGrid`, both for showing the grid and for fading
        /// it back.
        /// </summary>
        public float gridAnimationTime;
        #endregion

        #region Upgrades
        [Header("Upgrades")]
        public GameObjectsList previewPrefabsList;
        #endregion


        #region Injections
        /// <summary>
        /// `BackButtonClicked` gets a one-shot `OnFinishEditMode` listener each time edit mode is
        /// entered from the non-editing state.
        /// </summary>
        [Inject]
        public BackButtonClicked BackButtonClicked { get; set; }
        /// <summary>
        /// Dispatched with the actor when the base selection event fires for equipment that is not
        /// being edited.
        /// </summary>
        [Inject]
        public EquipmentSelected EquipmentSelected { get; set; }
        /// <summary>
        /// Dispatched with the actor on deselection, and with null when an actor becomes the edit
        /// candidate.
        /// </summary>
        [Inject]
        public EquipmentDeselected EquipmentDeselected { get; set; }
        [Inject]
        public GalraLio.MyGym.Core.Social.AvatarLoader AvatarLoader { get; set; }
        [Inject]
        public GalraLio.MyGym.Logic.PlayerProfile.Facade.ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject] public GalraLio.MyGym.Core.Content.IResourcesProvider ResourcesProvider { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Player.Wallet.IWallet Wallet { get; set; }

        [Inject] public GalraLio.MyGym.Core.Advertisements.ITutorialStateProvider TutorialStateProvider { get; set; }
        /// <summary>
        /// Dispatched with the equipment id only after an ask-for-help request started from
        /// `AskToRepair` resolves to true.
        /// </summary>
        [Inject] public FixHelpRequested FixHelpRequested { get; set; }
        #endregion


        #region Internal, non-inspector
        /// <summary>
        /// Stays -1 unless `Awake` resolves a configured layer name. `LayerMask.NameToLayer` also
        /// yields -1 for a name that is not defined.
        /// </summary>
        protected int equipmentMovementLayerIdx = -1;

        /// <summary>
        /// Actor being previewed for a purchase (a freshly built actor with `InvalidId`) or for an
        /// unlock (an existing actor). While it is non-null, click selection is refused and confirm
        /// or cancel go through `onEquipmentPreviewComplete`.
        /// </summary>
        protected IEquipmentActor pendingEquipment;
        /// <summary>
        /// Confirm and cancel copy this callback into a local and null the field before calling it,
        /// so it runs at most once. It receives null when the preview is cancelled or the placement
        /// is invalid.
        /// </summary>
        protected Action<GalraLio.MyGym.Data.Room.EquipmentPlacement?> onEquipmentPreviewComplete;
        /// <summary>
        /// Actor that currently holds the placement icon. It is assigned last in `SetEditMode` and
        /// is null outside edit mode.
        /// </summary>
        protected IEquipmentActor editingEquipment;
        /// <summary>
        /// True only between `OnPlaceEquipmentPointerDown` and `OnPlaceEquipmentPointerUp`.
        /// `OnPlaceEquipmentDrag` does nothing while it is false.
        /// </summary>
        protected bool movingEquipment = false;
        /// <summary>
        /// World-space offset from the equipment position to the point where the press hit it. It
        /// is subtracted during the drag so that the grab point follows the pointer.
        /// </summary>
        protected Vector3 editingStartDelta;
        /// <summary>
        /// Camera raycaster mask saved when edit mode is first entered, and restored when edit mode
        /// ends.
        /// </summary>
        protected LayerMask originalRaycasterMask;
        /// <summary>
        /// Actor layer saved at the start of a drag and put back on pointer up.
        /// </summary>
        protected int editingEquipmentOriginalLayer;
        /// <summary>
        /// A value of -1 means no original threshold is currently saved. A positive value means
        /// edit mode has replaced the global threshold and must restore it.
        /// </summary>
        protected int standardDragThreshold = -1;
        protected EquipmentMovementMarker movementMarkerInstance;

        /// <summary>
        /// A non-null value means a long press is in progress. It also blocks
        /// `ProcessEquipmentSelectionRequest` and new presses, and is cleared when the job ends or
        /// is cancelled.
        /// </summary>
        protected IEnumerator editPreparationCoroutine = null;
        #endregion


        public override EquipmentMovementMarker movementMarker
        {
            // Null when no `movementMarkerPrefab` was assigned.
            get { return movementMarkerInstance; }
        }

        public override int editingEquipmentId
        {
            get
            {
                // Reports `InvalidId` whenever no actor is being edited, so callers can compare
                // ids without a null check.
                if (editingEquipment == null)
                {
                    return GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId;
                }

                return editingEquipment.id;
            }
        }


        #region Unity lifecycle
        protected override void Awake()
        {
            // The base `Awake` runs first, because the code below relies on
            // `clubInteractionProvider` and on the base selection events.
            base.Awake();

            // Only a non-empty name is resolved. Otherwise the layer index stays at -1.
            if (equipmentMovementLayerName != null && !equipmentMovementLayerName.Equals(string.Empty))
            {
                equipmentMovementLayerIdx = LayerMask.NameToLayer(equipmentMovementLayerName);
            }

		    if (movementMarkerPrefab != null)
		    {
		        // Passing false to `SetParent` keeps the marker's local transform values rather
		        // than its world position.
		        movementMarkerInstance = Instantiate(movementMarkerPrefab);
		        movementMarkerInstance.gameObject.SetActive(false);
                movementMarkerInstance.transform.SetParent(transform, false);
            }

            // Clicking the floor of any room deselects the current equipment.
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
            }

            // These HUD handlers are attached to the base class's selection events. `OnDestroy`
            // detaches them again.
            onEquipmentSelected += OnEquipmentSelected_HUDUpdate;
            onEquipmentDeselected += OnEquipmentDeselected_HUDUpdate;
        }

        protected override void Start()
        {
            // HUD panels and the camera are wired here rather than in `Awake`. This code expects
            // `gui`, its HUD panels, and `Camera.main` to exist at this point.
            base.Start();

            // The three exercise buttons map to tiers 0, 1 and 2 through the
            // `OnExerciseSelectorClick0`, `OnExerciseSelectorClick1` and
            // `OnExerciseSelectorClick2` wrappers.
            gui.hud.exerciseSelectorPanel.exercise1SelectHandler += OnExerciseSelectorClick0;
            gui.hud.exerciseSelectorPanel.exercise2SelectHandler += OnExerciseSelectorClick1;
            gui.hud.exerciseSelectorPanel.exercise3SelectHandler += OnExerciseSelectorClick2;
            gui.hud.exerciseSelectorPanel.upgradeButtonHandler += OnExerciseSelectorUpgradeEquipmentClick;
            gui.upgradeEquipment.upgradeButtonHandler += OnUpgradeEquipmentClick;

            // Both panels start hidden. They are shown later by the selection handlers for Dummy
            // equipment and for repair or assembly progress.
            gui.hud.skipPanel.Hide();
            gui.hud.exerciseSelectorPanel.Hide();

            cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController != null)
            {
                // Camera moves beyond their threshold and two-finger touches both cancel a pending
                // long press.
                cameraController.OnCameraMoveEvent += OnCameraMove;
                cameraController.onCameraDualTouchEvent += OnCameraDualTouch;
            }

            // Both icons are created once as persistent and reused for the whole lifetime of this
            // manager.
            spinningWheelOverheadIcon.Instantiate(this, persistent: true);

            equipmentPlacementIcon.Instantiate(this, persistent: true);

            // Opening a modal window, or one that hides the overhead UI, deselects the current
            // equipment.
            gui.windows.OnWindowOpened_Callback += OnWindowOpened;

            playerProfileInteractionProvider.onLevelUp += OnLevelUp;

            // Ad availability, a watched video, a change in whether ads are enabled, and a
            // level-up (below) all rebuild the TV icons, because each of these can change whether
            // the video offer is shown.
            Advertisements.instance.onRewardedVideoWatched += UpdateOverheadUIForTV;
            Advertisements.instance.onRewardedVideoAvailable += UpdateOverheadUIForTV;
            Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateOverheadUIForTV;
        }

        protected override void OnDestroy()
        {
            // Unsubscribing is guarded by null checks, because the ad singleton, the windows, the
            // camera or the HUD may already be gone when this object is destroyed.
            base.OnDestroy();

            // Listeners are removed before `Hide`, so no `onHide` callback runs as part of this
            // teardown.
            gui.hud.skipPanel.onHide.RemoveAllListeners();
            gui.hud.skipPanel.Hide();

            gui.hud.exerciseSelectorPanel.onHide.RemoveAllListeners();
            gui.hud.exerciseSelectorPanel.Hide();

            if (Advertisements.instance != null)
            {
                Advertisements.instance.onRewardedVideoWatched -= UpdateOverheadUIForTV;
                Advertisements.instance.onRewardedVideoAvailable -= UpdateOverheadUIForTV;
                Advertisements.instance.UpdateAdverticementEnabled_Callback -= UpdateOverheadUIForTV;
            }

            if (gui.windows != null)
            {
                gui.windows.OnWindowOpened_Callback -= OnWindowOpened;
            }

            if (playerProfileInteractionProvider != null)
            {
                playerProfileInteractionProvider.onLevelUp -= OnLevelUp;
            }

            if (Camera.main != null)
            {
                // The controller is looked up again from the current main camera, and handlers are
                // only removed if that camera still exists.
                cameraController = Camera.main.GetComponent<CameraController>();
                if (cameraController != null)
                {
                    cameraController.OnCameraMoveEvent -= OnCameraMove;
                    cameraController.onCameraDualTouchEvent -= OnCameraDualTouch;
                }
            }

            onEquipmentSelected -= OnEquipmentSelected_HUDUpdate;
            onEquipmentDeselected -= OnEquipmentDeselected_HUDUpdate;

            if (gui != null)
            {
                if (gui.upgradeEquipment != null)
                {
                    gui.upgradeEquipment.upgradeButtonHandler -= OnUpgradeEquipmentClick;
                }
                if (gui.hud != null)
                {
                    gui.hud.exerciseSelectorPanel.exercise1SelectHandler -= OnExerciseSelectorClick0;
                    gui.hud.exerciseSelectorPanel.exercise2SelectHandler -= OnExerciseSelectorClick1;
                    gui.hud.exerciseSelectorPanel.exercise3SelectHandler -= OnExerciseSelectorClick2;
                    gui.hud.exerciseSelectorPanel.upgradeButtonHandler -= OnExerciseSelectorUpgradeEquipmentClick;
                }
            }

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
            }

            // If this object is destroyed while in edit mode, the saved global drag threshold is
            // put back and the -1 sentinel is reset.
            if (standardDragThreshold > 0 && EventSystem.current != null)
            {
                EventSystem.current.pixelDragThreshold = standardDragThreshold;
                standardDragThreshold = -1;
            }
        }
        #endregion

        public override void DestroyEquipmentRequest(int id)
        {
            IEquipmentActor equipment;
            // A selected non-static actor is unselected here before the base class removes it.
            // Otherwise `selectedActor` would keep a reference to a destroyed actor.
            if (actors.TryGetValue(id, out equipment))
            {
                if (!equipment.equipmentInfo.isStatic && selectedActor == equipment)
                {
                    selectedActor = null;
                }
            }

            base.DestroyEquipmentRequest(id);
        }


        #region PresentationEquipmentManagerBase overrides

        /// <summary>
        /// Begins a preview for buying or unlocking equipment and returns whether it started. An
        /// `InvalidId` means new equipment to build and place in free space; any other id refers to
        /// an existing actor to unlock in place.
        /// </summary>
        public override bool EquipmentStartPreviewModeRequest(GalraLio.MyGym.Data.Estate.Info.IEquipmentInfo equipmentInfo, Action<GalraLio.MyGym.Data.Room.EquipmentPlacement?> onPreviewComplete)
        {
            #region Creating new equipment preview
            if (equipmentInfo.id == GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId)
            {
                // No prefab for the item type logs a warning and returns false, and no preview is
                // started.
                GameObject prefab = FindPrefab(equipmentInfo);
                if (prefab != null)
                {
                    GameObject instance = GameObject.Instantiate(prefab);
                    if (instance != null)
                    {
                        IEquipmentActor actor = instance.GetComponent<IEquipmentActor>();
                        if (actor != null)
                        {
                            // The room is looked up by the string form of `roomName`. `place` is
                            // used without a null check, so the room has to exist.
                            var place = clubInteractionProvider.GetRoom(equipmentInfo.roomName.ToString());

                            // The instance name uses `InvalidId` because the equipment has no real
                            // id until the purchase is confirmed.
                            instance.name = string.Format(
                                nameFormatString,
                                GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId,
                                equipmentInfo.estateType.locNameId.Trim(nameTrimChars));


                            // The preview actor is created with no delivery or repair marker
                            // prefabs, and carries `InvalidId` as its id.
                            actor.Init(this,
                                GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId,
                                equipmentInfo,
                                place.RoomConductor,
                                place.ActorsDisplayMode,
                                genericDeliveryImpostorPrefab: null,
                                genericRepairOrLockedMarkerPrefab: null,
                                actorSettings: actorSettings);

                            // With `FindPlacementOptions.None`, the room searches for any free
                            // spot. An invalid position means the room has no room for this
                            // equipment.
                            var placement = place.FindFreeSpaceForEquipment(actor, GalraLio.MyGym.View.Rooms.FindPlacementOptions.None);
                            if (placement.Position.IsValid)
                            {
                                actor.SetPlacement(placement);

                                // `pendingEquipment` must be set before `SetEditMode`, because
                                // that call reads it to choose the InitialPlacement icon mode. The
                                // callback is stored after edit mode is entered.
                                pendingEquipment = actor;
                                SetEditMode(actor, false);
                                onEquipmentPreviewComplete = onPreviewComplete;

                                return true;
                            }
                            else
                            {
                                // The actor is destroyed and a no-space message is shown. The
                                // callback is never stored, so the caller only receives the false
                                // return value.
                                actor.Destroy();

                                gui.confirmWnd.OnCustom(
                                    GalraLio.MyGym.Data.Loc.Get("EquipmentPlacementNoFreeSpaceHeader"),
                                    GalraLio.MyGym.Data.Loc.Get("EquipmentPlacementNoFreeSpaceMessage"));

                                return false;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Unsupported equipment type '{0}'.", equipmentInfo.estateType.itemType);
                    return false;
                }
            }
            #endregion

            #region Unlocking existing equipment
            else
            {
                IEquipmentActor equipment;
                // For unlocking, the existing actor enters edit mode itself and the same confirm
                // and cancel flow applies.
                if (actors.TryGetValue(equipmentInfo.id, out equipment))
                {
                    pendingEquipment = equipment;
                    SetEditMode(equipment, false);
                    onEquipmentPreviewComplete = onPreviewComplete;
                    return true;
                }
                else
                {
                    Debug.LogWarningFormat("Cannot find existing equipment actor to unlock '{0}'.", equipmentInfo.id);
                    return false;
                }
            }
            #endregion

            // Reached only when the new instance or its `IEquipmentActor` component comes back
            // null.
            return false;
        }

        public override void EquipmentEndPreviewModeRequest()
        {
            // Edit mode is left first, while `pendingEquipment` is still set, so that
            // `SetEditMode` takes its preview branch when tearing down.
            if (pendingEquipment != null)
            {
                SetEditMode(null, false);

                // Only a preview actor that never received a real id is destroyed. An unlocked
                // existing actor stays in the scene.
                if (pendingEquipment.id == GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId)
                {
                    pendingEquipment.Destroy();
                }

                pendingEquipment = editingEquipment = null;
            }

            // The callback is dropped even when nothing is pending, so a stale callback can never
            // fire later.
            onEquipmentPreviewComplete = null;
        }
        #endregion


        #region PresentationEquipmentManagerBase overrides - logic -> view events

        internal void OnSetEditModeEvent(int id, bool canSellOrStore)
        {
            // An `InvalidId`, or an id with no actor, leaves `actor` null, which makes
            // `SetEditMode` leave edit mode.
            IEquipmentActor actor = null;
            if (id != GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId)
            {
                actors.TryGetValue(id, out actor);
            }

            SetEditMode(actor, canSellOrStore);
        }

        internal void OnEquipmentAssemblyCompleteEvent(int id, bool skipped)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // `ExecuteEvents.Execute` calls `OnAssemblyComplete` on every component of the
                // actor's GameObject that implements `IEquipmentActorEvents`, with no event data.
                ExecuteEvents.Execute<IEquipmentActorEvents>(
                    actor.gameObject,
                    null,
                    (target, eventData) => target.OnAssemblyComplete());

                // When assembly was skipped, the equipment is deselected, the assembly is
                // confirmed, and then the equipment is selected again if it is selectable. This
                // means selection is requested afresh after confirmation.
                if (skipped)
                {
                    logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
                    logic.ConfirmAssemblyCompleteRequest(id);
                    if (actor.selectable)
                    {
                        logic.SelectEquipmentRequest(id);
                    }
                }
            }
        }

        internal void OnEquipmentAssemblyCompleteConfirmedEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                ExecuteEvents.Execute<IEquipmentActorEvents>(
                    actor.gameObject,
                    null,
                    (target, eventData) => target.OnAssemblyCompleteConfirmed());
            }
        }

        internal void OnEquipmentStartRepairEvent(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // Repair progress shows the skip panel with an animated button, using the
                // localized repair label.
                ShowSkipPanel(actor.equipmentInfo, GalraLio.MyGym.Data.Loc.Get("idRepair"), true);
            }
        }
        #endregion


        #region Data request actions (view->logic event handlers)

        #region PresentationEquipmentManagerBase overrides

        public override void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected)
        {
            // Unlike a click, the caller decides here whether clicking already-selected equipment
            // toggles it off.
            ProcessEquipmentSelectionRequest(equipmentId, allowDeselectionIfSelected);
        }

        public override void DeselectEquipmentRequest()
        {
            logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
        }

        public override void DeselectEquipmentIfSelectedRequest(int equipmentId)
        {
            // Deselects only if this exact id is the current selection. A different selection, or
            // no selection, is left unchanged.
            var selId = logic.selectedEquipmentId;

            if (selId != GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId)
            {
                if (selId == equipmentId)
                {
                    logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
                }
            }
        }
        #endregion

        #region Other
        private void OnFloorPointerClick(
            PointerEventData eventData,
            GalraLio.MyGym.Data.Room.RoomType roomName)
        {
            // This runs for any floor click in any room; the room argument is not used.
            if (this.logic != null)
            {
                this.logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
            }
        }

        #region Overhead UI events

        private void OnOverheadUIClickConfirmAssembly(int actorId)
        {
            // Used by the AssemblyComplete icon. It confirms the finished assembly directly,
            // without selecting the equipment.
            logic.ConfirmAssemblyCompleteRequest(actorId);
        }

        private void OnOverheadUIClickBroken(int actorId)
        {
            // Used by the Broken and HelpRequested icons. Selecting the equipment leads into
            // `AskToRepair` through `OnEquipmentSelected_HUDUpdate`.
            ProcessEquipmentSelectionRequest(actorId, true);
        }

        private void OnOverheadUIClickHelpReceived(int actorId)
        {
            logic.ConfirmEquipmentFixing(actorId);
        }

        private void OnOverheadUIClickLocked(int actorId)
        {
            logic.UnlockEquipmentRequest(actorId);
        }

        private void OnOverheadUIClickWatchVideoAd(int actorId)
        {
            var tvBoxInfo
                = GalraLio.MyGym.Data.DataTables.instance.RewardedVideosPlacements.TvBox;

            // Below the TV box's minimum level, a click does nothing. `UpdateOverheadUI` normally
            // hides the icon in that case anyway.
            if (PlayerProfile.level < tvBoxInfo.MinLevel)
            {
                return;
            }

            AdsInteractionProvider.ShowRewardedVideo(
                (result, reward) => {
                    // The reward is only confirmed when the ad reports success and supplies a
                    // reward object. The amount confirmed is the table's `tvBoxInfo.Reward` in
                    // bucks, not a value taken from `reward`.
                    if (result && reward != null)
                    {
                        AdsInteractionProvider.ConfirmAdReward(
                            new GalraLio.MyGym.Data.Cost(
                                GalraLio.MyGym.Data.Cost.CostType.BucksOnly,
                                tvBoxInfo.Reward,
                                0));
                    }
                    // The TV icons are rebuilt whether or not the ad succeeded, since ad
                    // availability may have changed.
                    UpdateOverheadUIForTV();
                },
                tvBoxInfo.PlacementStr);
        }

        private void OnOverheadIconEditEquipmentCancel(int actorId)
        {
            // In preview mode, cancelling hands null to the stored callback after edit mode is
            // left. For equipment already placed, the actor first returns to its stored placement
            // and then `logic` is asked to end editing.
            if (editingEquipment != null)
            {
                if (pendingEquipment != null)
                {
                    var callback = onEquipmentPreviewComplete;
                    onEquipmentPreviewComplete = null;

                    SetEditMode(null, false);

                    if (callback != null)
                    {
                        callback(null);
                    }
                }
                else
                {
                    editingEquipment.ResetPlacement();
                    FinishEditMode();
                }
            }
        }

        private void OnOverheadIconEditEquipmentRotate(int actorId)
        {
            // Wall-mounted pieces cannot rotate. Otherwise the heading advances by one step, and
            // the position is re-aligned using the size and shift for the new heading, so the
            // footprint stays on the room grid.
            if (editingEquipment != null && !editingEquipment.wallMounted)
            {
                int heading = editingEquipment.placement.Heading + 1;

                var newPlacement = new GalraLio.MyGym.Data.Room.EquipmentPlacement(
                    editingEquipment.roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(
                        editingEquipment.localPosition,
                        editingEquipment.size.GetOrientedSize(heading),
                        GalraLio.MyGym.Data.Room.EquipmentPlacement.GetShiftRotated(editingEquipment.shift, heading)),
                    heading);
                editingEquipment.SetPlacement(newPlacement);

                // The confirm button is enabled only while the new placement is valid.
                equipmentPlacementIcon.instance.confirmActive = editingEquipment.placementState.IsValid;
            }
        }

        private void OnOverheadIconEditEquipmentConfirm(int actorId)
        {
            if (editingEquipment != null)
            {
                // In preview mode, the stored callback is cleared and edit mode is left before the
                // callback runs. The callback receives the actor's placement when that placement
                // is valid, and null otherwise.
                if (pendingEquipment != null)
                {
                    var callback = onEquipmentPreviewComplete;
                    onEquipmentPreviewComplete = null;

                    var success = pendingEquipment.placementState.IsValid;

                    SetEditMode(null, false);

                    if (callback != null)
                    {
                        if (pendingEquipment.placementState.IsValid)
                        {
                            callback(pendingEquipment.placement);
                        }
                        else
                        {
                            callback(null);
                        }
                    }
                }
                else
                {
                    // For equipment already placed, confirming just asks `logic` to leave edit
                    // mode, and the actor keeps its current placement.
                    FinishEditMode();
                }
            }
        }

        private void OnOverheadIconEditEquipmentSell(int actorId)
        {
            if (editingEquipment != null)
            {
                // Uses `logic.editingEquipmentId` rather than `actorId`. A null price means
                // nothing is shown and edit mode continues.
                var price = logic.GetSellPrice(logic.editingEquipmentId);

                if (price != null)
                {
                    gui.confirmWnd.OnSellConfirm(
                        price,
                        GalraLio.MyGym.Data.Loc.Get("ConfirmSellEquipmentHeader"),
                        GalraLio.MyGym.Data.Loc.Get("ConfirmSellEquipmentMessage"));

                    // Confirming sells through `logic`. Cancelling hides the dialog and also
                    // leaves edit mode.
                    gui.confirmWnd.OnConfirm = OnSellConfirm;
                    gui.confirmWnd.OnCancel = () =>
                    {
                        gui.confirmWnd.Hide();
                        FinishEditMode();
                    };
                }
            }
        }

        private void OnExerciseSelectorClick(int tier)
        {
            // Exercise clicks are ignored when nothing is selected. Otherwise `logic` is asked to
            // use the equipment with the currently selected character and the chosen tier, and an
            // interaction event is raised.
            if (selectedActor != null)
            {
                logic.UseEquipmentRequest(selectedActor.id, characterInteractionProvider.selectedCharacterId, tier);
                InteractionHub.ReceiveEvent<IEquipmentActor>(new ExerciseSelectorClickInteractionEvent { View = selectedActor, Tier = tier });
            }
        }

        private void OnExerciseSelectorClick0()
        {
            OnExerciseSelectorClick(0);
        }

        private void OnExerciseSelectorClick1()
        {
            OnExerciseSelectorClick(1);
        }

        private void OnExerciseSelectorClick2()
        {
            OnExerciseSelectorClick(2);
        }

        #endregion
        #endregion

        #region Equipment editing and placing data request actions

        private void OnEquipmentClick(int actorId, PointerEventData eventData)
        {
            // A click always allows toggling off equipment that is already selected.
            ProcessEquipmentSelectionRequest(actorId);
        }

        private void OnEquipmentPointerDown(int actorId, PointerEventData eventData)
        {
            GalraLio.Debug.Log("equipment pointer down!");

            // A long press starts only when none is already running, nothing is being edited,
            // `logic` reports the actor as editable, and exactly one touch is down.
            if (editPreparationCoroutine == null && editingEquipment == null)
            {
                IEquipmentActor actor;
                if (actors.TryGetValue(actorId, out actor))
                {
                    if (logic.IsEditableEquipment(actor.id) &&
                        TouchHelper.GetTouchesCount() == 1)
                    {
                        editPreparationCoroutine = PrepareToEditJob(actor.id, eventData);
                        StartCoroutine(editPreparationCoroutine);
                    }
                }
            }
        }

        private void OnEquipmentPointerUp(int actorId, PointerEventData eventData)
        {
            // Releasing the pointer over the actor stops a long press before the edit request is
            // sent.
            CancelEditPreparation();
        }

        private void Update()
        {
            // Any left mouse release, or the first touch ending anywhere on screen, also cancels
            // the long press, not just a release over the actor itself.
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                CancelEditPreparation();
            }
            else
            {
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    CancelEditPreparation();
                }                
            }
        }

        #endregion
        #endregion


        #region Overhead UI
        /// <summary>
        /// Rebuilds one actor's overhead icon from its type and state. It is `async void` because
        /// the HelpReceived case awaits an avatar download; callers do not wait for it, and any
        /// code after the await runs later.
        /// </summary>
        protected override async void UpdateOverheadUI(IEquipmentActor actor)
        {
            var equipInfo = actor.equipmentInfo;
            int actorId = actor.id;

            // In edit mode the existing icon is kept, which may be the placement icon. Outside
            // edit mode it is cleared first, so states that build no icon end up with none.
            if (!logic.isInEditMode)
            {
                actor.RemoveOverheadUIIcon();
            }

            if (equipInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.AdvertisingTV)
            {
                var tvBoxInfo
                    = GalraLio.MyGym.Data.DataTables.instance.RewardedVideosPlacements.TvBox;

                // The TV icon appears only when the player has reached the TV box's minimum level
                // and a rewarded video is available for its placement. Otherwise the icon is
                // removed.
                if (PlayerProfile.level >= tvBoxInfo.MinLevel
                    && AdsInteractionProvider.IsRewardedVideoAvailable(tvBoxInfo.PlacementStr))
                {
                    // Each icon build creates a new holder from `equipmentOverheadIconPrefab`, and
                    // the click listener captures `actorId` rather than the actor itself.
                    var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);

                    var equipmentOverheadIconData
                            = new OverheadUIDataEquipment { state = OverheadUIDataEquipment.State.VideoAd };

                    equipmentOverheadIconData.ApplyData(equipmentOverheadIcon.instance);

                    equipmentOverheadIcon.instance.onClick.AddListener(() =>
                            OnOverheadUIClickWatchVideoAd(actorId));
                    
                    actor.SetOverheadUIIcon(equipmentOverheadIcon, true);
                }
                else
                {
                    actor.RemoveOverheadUIIcon();
                }
            }
            else
            {
                #region Lock/unlock actions
                switch (equipInfo.state)
                {
                    // AssemblyComplete, Broken and HelpRequested each get a single-action icon in
                    // the matching visual state. The Broken and HelpRequested icons both lead to
                    // selection when clicked.
                    case GalraLio.MyGym.Data.Estate.EquipmentState.AssemblyComplete:
                    {
                        var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
                        var equipmentOverheadIconData = new OverheadUIDataEquipment { state = OverheadUIDataEquipment.State.Complete };
                        equipmentOverheadIconData.ApplyData(equipmentOverheadIcon.instance);
                        equipmentOverheadIcon.instance.onClick.AddListener(() => OnOverheadUIClickConfirmAssembly(actorId));
                        actor.SetOverheadUIIcon(equipmentOverheadIcon, useActorWorldPositionProvider: true);
                    }
                    break;

                    case GalraLio.MyGym.Data.Estate.EquipmentState.Broken:
                    {
                        var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
                        var equipmentOverheadIconData = new OverheadUIDataEquipment { state = OverheadUIDataEquipment.State.Broken };
                        equipmentOverheadIconData.ApplyData(equipmentOverheadIcon.instance);

                        equipmentOverheadIcon.instance.onClick.AddListener(() => OnOverheadUIClickBroken(actorId));
                        actor.SetOverheadUIIcon(equipmentOverheadIcon, useActorWorldPositionProvider: true);
                    }
                    break;

                    case GalraLio.MyGym.Data.Estate.EquipmentState.BrokenHelpRequested:
                    {
                        var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
                        var equipmentOverheadIconData = new OverheadUIDataEquipment { state = OverheadUIDataEquipment.State.HelpRequested };
                        equipmentOverheadIconData.ApplyData(equipmentOverheadIcon.instance);

                        equipmentOverheadIcon.instance.onClick.AddListener(() => OnOverheadUIClickBroken(actorId));
                        actor.SetOverheadUIIcon(equipmentOverheadIcon, useActorWorldPositionProvider: true);
                    }
                    break;

                    case GalraLio.MyGym.Data.Estate.EquipmentState.BrokenHelpReceived:
                    {
                        // The icon is attached before the avatar is awaited, so it appears at
                        // once. A message with no `LatestFixedMessage` skips the avatar download.
                        var equipmentOverheadIcon = new OverheadIconInstanceHolder<FixedEquipIcon>(fixedEquipIconPrefab);
                        actor.SetOverheadUIIcon(equipmentOverheadIcon, useActorWorldPositionProvider: true);
                        equipmentOverheadIcon.instance.OnClick.AddListener(() => OnOverheadUIClickHelpReceived(actorId));

                        if (actor.equipmentInfo.LatestFixedMessage == null)
                        {
                            break;
                        }

                        var message = actor.equipmentInfo.LatestFixedMessage;
                        var avatar = await AvatarLoader.GetAvatarAsync(message.SocialNetworkType, message.SocialId);

                        // After the await, the actor or icon may already be destroyed. Unity's
                        // overloaded bool conversion for destroyed objects is used to check that
                        // both are still alive before the avatar is assigned.
                        if (actor as MonoBehaviour && equipmentOverheadIcon.instance)
                        {
                            equipmentOverheadIcon.instance.Avatar = avatar;
                        }
                    }
                    break;
                }
                #endregion
            }
        }
        #endregion


        #region Base overrides - set equipment event handlers
        protected override void SetActorEventHandlers(IEquipmentActor actor, bool editingMode, bool allowPlacing)
        {
            // All four pointer events are cleared first, so handlers never pile up when the mode
            // changes repeatedly.
            actor.pointerDownEvent.RemoveAllListeners();
            actor.pointerUpEvent.RemoveAllListeners();
            actor.pointerClickEvent.RemoveAllListeners();
            actor.dragEvent.RemoveAllListeners();

            if (editingMode)
            {
                // Only an edit candidate that is allowed to be placed receives drag handlers. Its
                // click handler stays empty, so a click while placing does not change the
                // selection.
                if (allowPlacing)
                {
                    actor.pointerDownEvent.AddListener(OnPlaceEquipmentPointerDown);
                    actor.pointerUpEvent.AddListener(OnPlaceEquipmentPointerUp);
                    actor.dragEvent.AddListener(OnPlaceEquipmentDrag);
                }
                else
                {
                    // Other actors in edit mode, and actors outside edit mode, keep the long-press
                    // and click handlers.
                    actor.pointerDownEvent.AddListener(OnEquipmentPointerDown);
                    actor.pointerUpEvent.AddListener(OnEquipmentPointerUp);
                    actor.pointerClickEvent.AddListener(OnEquipmentClick);
                }
            }
            else
            {
                actor.pointerDownEvent.AddListener(OnEquipmentPointerDown);
                actor.pointerUpEvent.AddListener(OnEquipmentPointerUp);
                actor.pointerClickEvent.AddListener(OnEquipmentClick);
            }
        }
        #endregion


        #region Event selection / edit UIs

        /// <summary>
        /// Handles a selection click. Clicking the currently selected actor deselects it when
        /// allowed; clicking any other actor selects it if it is selectable, or shows a busy icon
        /// if it has work pending.
        /// </summary>
        private void ProcessEquipmentSelectionRequest(int equipmentActorId, bool allowDeselectIfSelected = true)
        {
            #region Returning early checks
            // Treat pop-ups as modal - forbid selection / deselection
            if ((this.gui.windows.GetCurrentType() as GalraLio.MyGym.View.UI.WindowTypes.PopUp) != null)
            {
                return;
            }

            // Forbid selecting while adding / placing it
            if (pendingEquipment != null || editPreparationCoroutine != null)
            {
                return;
            }
            #endregion

            // Toggles off the current selection. With `allowDeselectIfSelected` false, clicking
            // the selected actor matches neither branch and nothing happens.
            if (selectedActor != null && equipmentActorId == selectedActor.id && allowDeselectIfSelected)
            {
                logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
            }
            else if (selectedActor == null || equipmentActorId != selectedActor.id)
            {
                IEquipmentActor equipmentActor;
                if (actors.TryGetValue(equipmentActorId, out equipmentActor))
                {
                    // Equipment with work pending is not selected. Instead it shows a
                    // non-interactable Busy icon whose `autoHideDelay` is set to 1.
                    if (equipmentActor.equipmentInfo.state == GalraLio.MyGym.Data.Estate.EquipmentState.WorkPending)
                    {
                        var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab);
                        var equipmentOverheadIconData = new OverheadUIDataEquipment { state = OverheadUIDataEquipment.State.Busy };
                        equipmentOverheadIconData.ApplyData(equipmentOverheadIcon.instance);

                        equipmentOverheadIcon.instance.interactable = false;
                        equipmentOverheadIcon.icon.autoHideDelay = 1;

                        equipmentActor.SetOverheadUIIcon(equipmentOverheadIcon, useActorWorldPositionProvider: true);
                    }
                    else if (equipmentActor.selectable)
                    {
                        logic.SelectEquipmentRequest(equipmentActorId);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the two-stage long press. After the first wait the candidate is checked again; then
        /// the grid and spinner are shown, and after the second wait `logic` is asked to start
        /// editing.
        /// </summary>
        private IEnumerator PrepareToEditJob(int editCandidateId, PointerEventData eventData)
        {
            GalraLio.Debug.Log("preapre to edit job");

            yield return new WaitForSeconds(startPrepareEditTime);

            IEquipmentActor editCandidateActor = null;
            // Everything is checked again after the first wait, because during it the actor may
            // have been removed, become non-editable, or `logic` may have disallowed editing.
            if (editCandidateId != GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId
                && logic.canEditEquip
                && actors.TryGetValue(editCandidateId, out editCandidateActor)
                && logic.IsEditableEquipment(editCandidateActor.id)
                )
            {
                // If there is no active room, nothing is shown, and the job falls through to the
                // clean-up below.
                var room = clubInteractionProvider.activeRoom;

                if (room != null)
                {
                    room.RoomConductor.AnimateGrid(gridHiddenColor, gridActiveColor, gridAnimationTime);

                    // The spinner is pinned to where the actor stands at this moment; it does not
                    // follow the actor.
                    spinningWheelOverheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(editCandidateActor.position);
                    spinningWheelOverheadIcon.icon.gameObject.SetActive(true);

                    yield return new WaitForSeconds(startEditTime);

                    // When `logic` accepts, the original press event is replayed as a placement
                    // pointer down, so the drag can continue without lifting the finger. That call
                    // only acts if `editingEquipment` has been set by then.
                    if (logic.EditEquipmentRequest(editCandidateId))
                    {
                        OnPlaceEquipmentPointerDown(editCandidateId, eventData);
                    }
                }
            }

            // This clean-up only runs when the job completes; the grid is left visible. A
            // cancelled job stops before reaching it, and `CancelEditPreparation` does its own
            // clean-up.
            spinningWheelOverheadIcon.icon.gameObject.SetActive(false);
            editPreparationCoroutine = null;
        }

        private void CancelEditPreparation()
        {
            // Has no effect unless a long press is in progress. The grid fades from its current
            // color to the hidden color only if the room reports it as active.
            if (editPreparationCoroutine != null)
            {
                StopCoroutine(editPreparationCoroutine);
                editPreparationCoroutine = null;

                spinningWheelOverheadIcon.icon.gameObject.SetActive(false);
                if (clubInteractionProvider.activeRoom != null)
                {
                    if (clubInteractionProvider.activeRoom.RoomConductor.GridActive)
                    {
                        clubInteractionProvider.activeRoom.RoomConductor.AnimateGrid(
                            clubInteractionProvider.activeRoom.RoomConductor.GridColor,
                            gridHiddenColor,
                            gridAnimationTime);
                        }
                }
            }
        }

        private void UpdateOverheadUIForTV()
        {
            // Every AdvertisingTV actor gets its icon rebuilt. Other equipment is not touched.
            foreach (var item in actors.Values)
            {
                if (item.equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.AdvertisingTV)
                {
                    UpdateOverheadUI(item);
                }
            }
        }

        private void OnRewardedVideoAvailable()
        {
            UpdateOverheadUIForTV();
        }

        private void OnSellConfirm()
        {
            // Sells whatever equipment `logic` currently tracks as being edited.
            logic.SellEditedEquipment();
        }

        private void OnPlaceEquipmentPointerDown(int actorId, PointerEventData eventData)
        {
            GalraLio.Debug.Log("OnPlaceEquipmentPointerDown");

            // Ignored while a drag is already running, outside edit mode, or when the press hit
            // nothing.
            if (!movingEquipment && editingEquipment != null)
            {
                if (eventData.pointerPressRaycast.isValid)
                {
                    // The mask is changed on the specific raycaster that produced the press, so
                    // that during the drag it reports hits under the movement mask.
                    var physicalRaycaster = eventData.pointerPressRaycast.module as PhysicsRaycaster;
                    if (physicalRaycaster != null)
                    {
                        (eventData.pointerPressRaycast.module as PhysicsRaycaster).eventMask = equipmentMovementRaycastMask;
                    }

                    if (editingEquipmentOriginalLayer >= 0)
                    {
                        editingEquipmentOriginalLayer = editingEquipment.layer;
                        editingEquipment.layer = equipmentMovementLayerIdx;
                    }

                    movingEquipment = true;

                    // During the drag, the placement icon is hidden and its position provider is
                    // allowed to follow the actor.
                    equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = true;
                    equipmentPlacementIcon.icon.gameObject.SetActive(false);

                    // Turns on `useDragThreshold` for the actor being moved.
                    editingEquipment.useDragThreshold = true;

                    // Example: the press hits (3, 0, 5) and the equipment sits at (2.5, 0, 4), so
                    // the delta is (0.5, 0, 1). A later pointer at (6, 0, 5) then targets (5.5, 0,
                    // 4).
                    editingStartDelta = eventData.pointerPressRaycast.worldPosition - editingEquipment.position;

                    // Sets `dragEquip` on the camera controller for the duration of the drag.
                    SetDragEquipmentMode(true);
                }
            }
        }

        private void OnPlaceEquipmentPointerUp(int actorId, PointerEventData eventData)
        {
            if (movingEquipment && editingEquipment != null)
            {
                // Reverses the pointer-down setup: the editing mask goes back on the raycaster,
                // the actor gets its layer back, and the icon is shown and frozen in place.
                var physicalRaycaster = eventData.pointerPressRaycast.module as PhysicsRaycaster;
                if (physicalRaycaster != null)
                {
                    (eventData.pointerPressRaycast.module as PhysicsRaycaster).eventMask = equipmentEditingRaycastMask;
                }

                if (editingEquipmentOriginalLayer >= 0)
                {
                    editingEquipment.layer = editingEquipmentOriginalLayer;
                }

                movingEquipment = false;

                equipmentPlacementIcon.icon.gameObject.SetActive(true);
                // With updates turned off, the icon stays where the drag left the actor.
                equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = false;

                SetDragEquipmentMode(false);
            }
        }

        private void OnPlaceEquipmentDrag(int actorId, PointerEventData eventData)
        {
            if (movingEquipment && editingEquipment != null)
            {
                // The drag only moves the equipment when the current raycast is valid and none of
                // the hovered objects is on an ignored layer.
                if (eventData.pointerCurrentRaycast.isValid && eventData.hovered != null
                    && !eventData.hovered.Any(o => ((1 << o.layer) & ignoreMovementOverLayers.value) != 0))
                {
                    var roomConductor = editingEquipment.roomConductor;

                    var equipmentCellSize = roomConductor.coordsMapper.cellSize;
                    var currentEquipmentPosition = editingEquipment.placement;
                    var currentPos = editingEquipment.localPosition;
                    
                    // The start delta is subtracted so the grab point stays under the finger
                    // rather than the equipment origin jumping to it. The result is then converted
                    // into the room's local space before it is snapped to room coordinates.
                    var worldPoint = roomConductor.roomObject.transform.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition - editingStartDelta);

                    // The equipment only snaps again once the pointer has moved at least one cell
                    // on x or z. Example: with a cell size of 0.5 and a current x of 2.0, a point
                    // at 2.3 is ignored, while a point at 2.6 (a difference of 0.6) moves the
                    // equipment.
                    if (Math.Abs(worldPoint.x - currentPos.x) >= equipmentCellSize + Mathf.Epsilon
                        || Math.Abs(worldPoint.z - currentPos.z) >= equipmentCellSize + Mathf.Epsilon)
                    {
                        var coords = roomConductor.coordsMapper.AlignPositionToRoomCoordinatesRounded(
                            worldPoint,
                            editingEquipment.orientedSize,
                            editingEquipment.shiftRotated);

                        var place = clubInteractionProvider.GetRoom(editingEquipment.equipmentInfo.roomName.ToString());

                        if (place != null)
                        {
                            // The free-space search starts at the snapped coordinates and keeps
                            // the current heading, with rotation switched off, so the drag never
                            // turns the equipment.
                            var newPlacement = place.FindFreeSpaceForEquipment(
                                editingEquipment,
                                new GalraLio.MyGym.View.Rooms.FindPlacementOptions
                                {
                                    InitialHeading = editingEquipment.placement.Heading,
                                    StartingSearchPosition = coords,
                                    NoObjectsCollisions = true,
                                    NoRotate = true
                                }
                                );

                            // If no valid spot is found, the equipment stays where it was and the
                            // confirm button is left unchanged.
                            if (newPlacement.Position.IsValid)
                            {
                                editingEquipment.SetPlacement(newPlacement);

                                equipmentPlacementIcon.instance.confirmActive = editingEquipment.placementState.IsValid;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a candidate, this enters edit mode or switches to that candidate; passing the
        /// current candidate again does nothing. With null, it leaves edit mode if there is one,
        /// restoring the raycaster, HUD mode, overhead UI and drag threshold.
        /// </summary>
        private void SetEditMode(IEquipmentActor editingCandidate, bool canSellOrStore)
        {
            #region Call edit mode, setup UI
            if (editingCandidate != null)
            {
                if (editingEquipment != editingCandidate)
                {
                    // Call corresponding methods
                    gui.hud.exerciseSelectorPanel.Hide();
                    gui.hud.skipPanel.Hide();
                    // Entering or switching edit mode clears the selection HUD and announces a
                    // deselection with no actor.
                    EquipmentDeselected.Dispatch(null);

                    // When switching candidates, the previous one drops back to the plain in-edit
                    // state, loses the placement icon, and goes back to long-press handlers
                    // instead of drag handlers.
                    if (editingEquipment != null)
                    {
                        editingEquipment.SetEditMode(true, false);

                        if (editingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
                        {
                            editingEquipment.RemoveOverheadUIIcon();
                        }

                        SetActorEventHandlers(editingEquipment, true, false);

                        editingEquipment = null;
                    }
                    else
                    {
                        // The first entry into edit mode saves the global drag threshold, flags
                        // all other actors, swaps the raycaster mask, switches the HUD to Editing,
                        // and registers the back button. A switch between candidates skips these
                        // steps.
                        if (!(standardDragThreshold > 0) && EventSystem.current != null)
                        {
                            standardDragThreshold = EventSystem.current.pixelDragThreshold;
                            EventSystem.current.pixelDragThreshold = editModeDragThreshold;
                        }

                        foreach (var actorIt in actors.Values)
                        {
                            if (editingCandidate != actorIt)
                            {
                                actorIt.SetEditMode(true, false);
                            }
                        }

                        // The camera's current mask is saved so that leaving edit mode can restore
                        // it exactly.
                        var physicalRaycaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
                        if (physicalRaycaster != null)
                        {
                            originalRaycasterMask = physicalRaycaster.eventMask;
                            physicalRaycaster.eventMask = equipmentEditingRaycastMask;
                        }

                        gui.windows.states.inEditMode = true;

                        gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Editing);

                        // Register hardware back button event
                        this.BackButtonClicked.AddOnce(OnFinishEditMode);
                    }

                    // Marks the candidate as the actively edited actor, as opposed to the other
                    // actors, which are only in edit mode.
                    editingCandidate.SetEditMode(true, true);

                    // The id is copied into a local so each listener below captures a fixed value.
                    int editingCandidateId = editingCandidate.id;

                    // The icon is shared between actors, so listeners left over from the previous
                    // candidate are removed before new ones are added.
                    equipmentPlacementIcon.instance.onCancelClick.RemoveAllListeners();
                    equipmentPlacementIcon.instance.onCancelClick.AddListener(()
                        => OnOverheadIconEditEquipmentCancel(editingCandidateId));

                    equipmentPlacementIcon.instance.onConfirmClick.RemoveAllListeners();
                    equipmentPlacementIcon.instance.onConfirmClick.AddListener(()
                        => OnOverheadIconEditEquipmentConfirm(editingCandidateId));

                    equipmentPlacementIcon.instance.onRotateClick.RemoveAllListeners();
                    equipmentPlacementIcon.instance.onRotateClick.AddListener(()
                        => OnOverheadIconEditEquipmentRotate(editingCandidateId));

                    equipmentPlacementIcon.instance.onSellClick.RemoveAllListeners();
                    equipmentPlacementIcon.instance.onSellClick.AddListener(()
                        => OnOverheadIconEditEquipmentSell(editingCandidateId));

                    // A pending preview gives InitialPlacement mode. Otherwise `canSellOrStore`
                    // chooses between MovementSellAllowed and MovementNoSellOrStore. Rotation is
                    // offered only when the candidate is editable and not wall-mounted.
                    var ediPlaceIconData
                        = new OverheadUIDataEquipmentPlacement(
                            // pendingEquipment != null means buy-equipment
                            pendingEquipment != null
                                ? OverheadUIDataEquipmentPlacement.Mode.InitialPlacement
                                : canSellOrStore 
                                    ? OverheadUIDataEquipmentPlacement.Mode.MovementSellAllowed
                                        // Seems like sometimes we can't do anything with this equipment. 
                                        : OverheadUIDataEquipmentPlacement.Mode.MovementNoSellOrStore,
                            allowRotate: editingCandidate.editable && !editingCandidate.wallMounted,
                            allowConfirm: true
                            );
                    ediPlaceIconData.ApplyData(equipmentPlacementIcon.instance);

                    // The icon follows the candidate's default world position provider, and the
                    // confirm button reflects whether the current placement is valid.
                    equipmentPlacementIcon.icon.worldPositionProvider = editingCandidate.defaultWorldPositionProvider;
                    equipmentPlacementIcon.icon.worldPositionProvider.allowUpdate = true;
                    equipmentPlacementIcon.instance.confirmActive = editingCandidate.placementState.IsValid;
                    {

                        editingCandidate.SetOverheadUIIcon(equipmentPlacementIcon, useActorWorldPositionProvider: true);
                    }

                    // Other overhead icons are hidden by default, and only the placement icon's
                    // sorting layer is exempted, so it stays visible while editing.
                    OverheadUIManager.instance.SetDefaultDisplayMode(false);
                    OverheadUIManager.instance.ClearLayerExceptions();
                    OverheadUIManager.instance.AddSortingLayerException(equipmentPlacementIcon.icon.sortingLayer);

                    // A non-editable candidate enters edit mode without the grid turning to the
                    // active color, and gets no drag handlers.
                    if (editingCandidate.editable)
                    {
                        editingCandidate.roomConductor.SetGridColor(gridActiveColor);
                    }

                    SetActorEventHandlers(editingCandidate, true, allowPlacing: editingCandidate.editable);

                    // Assigned last, so every check above still sees the previous candidate or
                    // null.
                    editingEquipment = editingCandidate;
                }
            }
            #endregion
            #region Cancel edit mode, update UIs
            else if (editingEquipment != null)
            {
                // When nothing is being edited, passing null does nothing at all.
                editingEquipment.roomConductor.SetGridColor(gridHiddenColor);

                if (movementMarkerInstance != null)
                {
                    movementMarkerInstance.gameObject.SetActive(false);
                    movementMarkerInstance.transform.SetParent(transform, false);
                }

                // Every actor leaves edit mode, including the one being edited.
                foreach (var actorIt in actors.Values)
                {
                    actorIt.SetEditMode(false, false);
                }

                // In preview mode the placement icon is removed but no state icon is rebuilt,
                // since the caller either destroys or finalizes this actor.
                if (pendingEquipment != null)
                {
                    if (pendingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
                    {
                        pendingEquipment.RemoveOverheadUIIcon();
                    }

                    SetActorEventHandlers(
                        pendingEquipment,
                        editingMode: false,
                        allowPlacing: pendingEquipment.editable);

                    pendingEquipment.SetEditMode(false, false);
                }
                else
                {
                    // The normal state icon is only rebuilt when the actor was carrying the
                    // placement icon. This runs before `editingEquipment` is cleared, so
                    // `UpdateOverheadUI` keeps the current icon only if edit mode is still
                    // reported.
                    if (editingEquipment.overheadUIIcon == equipmentPlacementIcon.icon)
                    {
                        editingEquipment.RemoveOverheadUIIcon();

                        UpdateOverheadUI(editingEquipment);
                    }

                    SetActorEventHandlers(
                        editingEquipment,
                        editingMode: false,
                        allowPlacing: editingEquipment.editable);
                }

                OverheadUIManager.instance.ClearLayerExceptions();
                OverheadUIManager.instance.SetDefaultDisplayMode(true);

                // `editingEquipment` is cleared before the drag flag is reset, so any further drag
                // events find nothing to move.
                editingEquipment = null;
                SetDragEquipmentMode(false);

                var physicalRaycaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
                if (physicalRaycaster != null)
                {
                    physicalRaycaster.eventMask = originalRaycasterMask;
                }

                gui.windows.states.inEditMode = false;

                gui.hud.ModeSelectStrategy.SetPreviousMode();

                // The threshold is only restored when one was saved, and the -1 sentinel is reset
                // afterwards.
                if (standardDragThreshold > 0 && EventSystem.current != null)
                {
                    EventSystem.current.pixelDragThreshold = standardDragThreshold;
                    standardDragThreshold = -1;
                }

		    }
            #endregion
        }

        // Invoke that by BackButton event, so we need such (parametrless) method.
        private void OnFinishEditMode()
        {
            // Reached through the one-shot back button listener. It restores the previous HUD mode
            // and then takes the same path as the cancel button.
            gui.hud.ModeSelectStrategy.SetPreviousMode();
            if (editingEquipment != null)
            {
                OnOverheadIconEditEquipmentCancel(editingEquipment.id);
            }
        }

        private void FinishEditMode()
        {
            // `InvalidId` tells `logic` to stop editing.
            logic.EditEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
        }

        private void SetDragEquipmentMode(bool enabled)
        {
            GalraLio.Debug.Log(string.Format("SetDragEquipmentMode {0}", enabled));

            // The controller is looked up from the current main camera on every call; this local
            // shadows the field of the same name.
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.states.dragEquip = enabled;
            }
        }

        private void ShowSkipPanel(GalraLio.MyGym.Data.Estate.Info.IEquipmentInfo equipmentInfo, string actionName, bool animatedButton = false)
        {
            // Equipment without a `Skippable` shows no panel. The panel's hide check closes it
            // once a different equipment, or none, is selected.
            var skippable = equipmentInfo.Skippable;
            if (skippable != null)
            {
                var eqId = equipmentInfo.id;
                gui.hud.skipPanel.Display(skippable, animatedButton, onHideCheck: () => logic.selectedEquipmentId != eqId, skipName: actionName);
            }
        }

        #region Events callbacks
        private void OnWindowOpened(bool isModal, bool hideOverheadUI)
        {
            // Only modal windows, or windows that hide the overhead UI, clear the selection. Other
            // windows leave it unchanged.
            if (isModal || hideOverheadUI)
            {
                logic.SelectEquipmentRequest(GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId);
            }
        }

        private void OnEquipmentSelected_HUDUpdate(int id, GalraLio.MyGym.Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            // Selection events for the actor being edited are ignored, so the exercise panel and
            // skip panel do not appear during editing.
            if (editingEquipment != null && editingEquipment.id == id)
            {
                return; // we are editing this equipment right now
            }

            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                EquipmentSelected.Dispatch(actor);
            }

            // Idle Dummy equipment shows the exercise selector together with its upgrade state and
            // the next upgrade's unlock level, or 0 when there is none. Idle ActiveDecor reads the
            // upgrade info but shows no panel.
            switch (equipmentInfo.state)
            {
                case GalraLio.MyGym.Data.Estate.EquipmentState.Idle:
                    if (equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Dummy
                        || equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.ActiveDecor)
                    {
                        var estateType = equipmentInfo.estateType;
                        GalraLio.MyGym.Data.Estate.Upgrades.EquipmentUpgradeInfo currentUpgrade, nextUpgrade;
                        var state = logic.GetEquipmentUpgradeInfo(id, out currentUpgrade, out nextUpgrade);

                        if (equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Dummy)
                        {
                            gui.hud.exerciseSelectorPanel.UpdateIcons(estateType);
                            gui.hud.exerciseSelectorPanel.SetUpgradeStates(state, equipmentInfo.upgradeLevel, nextUpgrade != null ? nextUpgrade.unlockLevel : 0);
                            gui.hud.exerciseSelectorPanel.Show();
                        }
                    }
                    break;

                // Selecting broken equipment opens the repair question at once.
                case GalraLio.MyGym.Data.Estate.EquipmentState.Broken:
                    AskToRepair(id);
                    break;

                case GalraLio.MyGym.Data.Estate.EquipmentState.Repairing:
                    ShowSkipPanel(equipmentInfo, GalraLio.MyGym.Data.Loc.Get("idRepair"));
                    break;

                case GalraLio.MyGym.Data.Estate.EquipmentState.Assembling:
                    ShowSkipPanel(equipmentInfo, GalraLio.MyGym.Data.Loc.Get("idAssembling"));
                    break;
            }

            // The HUD refresh is requested on every selection that is not skipped above, whatever
            // the state.
            gui.hud.RequestUpdateHUD();
        }

        /// <summary>
        /// The player is asked to repair the selected broken equipment (a wrench from the storage,
        /// bucks for a missing one); declined, whether to ask friends for help instead.
        /// </summary>
        private void AskToRepair(int id)
        {
            // Uses a single confirm window for both questions. Cancelling the repair replaces the
            // content and handlers with the help question. `FixHelpRequested` is only dispatched
            // when the awaited help request returns true.
            gui.confirmWnd.OnCustom(GalraLio.MyGym.Data.Loc.Get("idRepair"), GalraLio.MyGym.Data.Loc.Get("msgRepairMessage"), GalraLio.MyGym.Data.Loc.Get("idRepair"), true);
            gui.confirmWnd.OnConfirm = () => logic.StartRepairEquipmentRequest(id);
            gui.confirmWnd.OnCancel = () =>
            {
                gui.confirmWnd.OnCustom(GalraLio.MyGym.Data.Loc.Get("idAskForHelp"), GalraLio.MyGym.Data.Loc.Get("msgAskForHelpMessage"), null, true);
                gui.confirmWnd.OnConfirm = async () =>
                {
                    if (await logic.AskForHelpRequest(id))
                    {
                        FixHelpRequested.Dispatch(id);
                    }
                };
            };
        }

        private void OnEquipmentDeselected_HUDUpdate(int id)
        {
            IEquipmentActor actor;
            if (actors.TryGetValue(id, out actor))
            {
                // The exercise selector and skip panel are only hidden for Dummy equipment; for
                // other types they are left as they are.
                EquipmentDeselected.Dispatch(actor);

                if (actor.equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Dummy)
                {
                    gui.hud.exerciseSelectorPanel.Hide();
                    gui.hud.skipPanel.Hide();
                }
            }

            gui.hud.RequestUpdateHUD();
        }

        private void OnCameraMove(float moveDist, bool overThreshold)
        {
            // Only camera moves that cross their threshold cancel the long press; smaller moves
            // are tolerated.
            if (overThreshold)
            {
                CancelEditPreparation();
            }
        }

        private void OnCameraDualTouch()
        {
            CancelEditPreparation();
        }

        private void OnLevelUp(int level)
        {
            // Reaching a new level can pass the TV box's minimum level, so the TV icons are
            // rebuilt.
            UpdateOverheadUIForTV();
        }
        #endregion
        #endregion

        #region Upgrade equipment
        void OnExerciseSelectorUpgradeEquipmentClick()
        {
            IEquipmentActor actor;
            var id = logic.selectedEquipmentId;
            // Works on the current selection. With nothing selected, or no actor for the id,
            // nothing happens.
            if (id == GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId || !actors.TryGetValue(id, out actor))
            {
                return;
            }

            var estateType = actor.equipmentInfo.estateType;

            GalraLio.MyGym.Data.Estate.Upgrades.EquipmentUpgradeInfo currentUpgrade, nextUpgrade;
            var state = logic.GetEquipmentUpgradeInfo(id, out currentUpgrade, out nextUpgrade);

            // Opens the upgrade window with the equipment's icon, localized name, upgrade state
            // and level, the current Platinum balance, and the current and next upgrade info.
            gui.upgradeEquipment.Show(
                id,
                null,
                ResourcesProvider.GetEquipmentIcon(estateType.locNameId),
                GalraLio.MyGym.Data.Loc.Get(estateType.locNameId),
                state,
                actor.equipmentInfo.upgradeLevel,
                Wallet.GetAmountOf(GalraLio.MyGym.Logic.Currencies.CurrencyType.Platinum),
                currentUpgrade,
                nextUpgrade);
        }


        void OnUpgradeEquipmentClick(int upgradeCandidateId)
        {
            if (upgradeCandidateId == GalraLio.MyGym.Data.Estate.EquipmentData.InvalidId)
            {
                return;
            }

            GalraLio.MyGym.Data.Estate.Upgrades.EquipmentUpgradeInfo currentUpgrade, nextUpgrade;
            var state = logic.GetEquipmentUpgradeInfo(upgradeCandidateId, out currentUpgrade, out nextUpgrade);
            // Upgrades only when `logic` reports EquipmentAvailable and there is a next upgrade
            // step.
            if (state != GalraLio.MyGym.Data.Estate.Upgrades.UpgradeAvailabilityState.EquipmentAvailable || nextUpgrade == null)
            {
                return;
            }

            GalraLio.MyGym.Logic.Shop.Items.ItemPrice upPrice = nextUpgrade.Price;
            // With enough resources the upgrade is paid normally. Otherwise the shortage dialog
            // lets the player pay the difference in bucks, which upgrades with `premium` set to
            // true, or open the bank on FitBucks.
            bool isEnough = playerProfileInteractionProvider.CanSpend(upPrice);


            if (isEnough)
            {
                logic.UpgradeEquipment(upgradeCandidateId, premium: false);
            }
            else
            {
                GalraLio.MyGym.Logic.Shop.Items.ItemPrice shortagePrice = playerProfileInteractionProvider.GetShortageCost(upPrice);
                // A null shortage price shows no dialog, and the click ends without an upgrade.
                if (shortagePrice != null)
                {
                    gui.confirmWithBucks.OnNeedResources2(shortagePrice, playerProfileInteractionProvider.storage.GetExtraBucksPrice(upPrice).value, needToCloseCurrentWindow: false, suggestOpenShop: true);
                    gui.confirmWithBucks.OnOpenShop = () =>
                    {
                        this.WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.Bank(), new View.UI.Windows.BankWindowOptions() { Currency = GalraLio.MyGym.Logic.Currencies.CurrencyType.FitBucks });
                        Analytics.DetailedGameEvent("Bank Open", "From", "UpgradeEquipmentClick");
                    };
                    gui.confirmWithBucks.OnConfirm = () => { logic.UpgradeEquipment(upgradeCandidateId, premium: true); };
                }
            }
        }
        #endregion
    }
}
