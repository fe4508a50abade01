/*
 * Builds a room from a grid of square blocks and keeps the view in step with which blocks are
 * unlocked. An unlocked block gets a floor collider, painted floor tiles and, in play mode, a
 * roof. A locked block gets a locked-block prefab and, when it borders unlocked space, an expand
 * sign. blocksRuntimeData holds one entry per coordinate, and blocks maps coordinates to spawned
 * objects. SetNewSize diffs new unlock states against the old ones, and RebuildRoom respawns only
 * the changed blocks before rebuilding walls and committing the floor. StartExpand gates expansion
 * on selection, tutorial, activation and wall equipment before requesting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.Shared.Utils;
using GalraLio.Utils;
using UnityEngine;

using Random = UnityEngine.Random;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom {
    /// <summary>
    /// Type of room that is build from 3x3 blocks
    /// </summary>
    [RequireComponent(typeof(RoomConductor))]
    [DisallowMultipleComponent]
    public class BlockGridRoomView: RoomView {
        /// <summary>
        /// Read only during play, by TrySpawnExpandSign, which spawns no expand signs outside the
        /// main mode.
        /// </summary>
        [Inject]
        public Game Game { get; set; }

        /// <summary>
        /// StartExpand ignores the request while a tutorial other than ExpandTutorialSequence is
        /// running.
        /// </summary>
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        /// <summary>
        /// StartExpand checks this manager and the next two first. If any of them has a selection,
        /// that selection is cleared and the call ends without expanding.
        /// </summary>
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public ILogicPersonManager PersonManager { get; set; }

        [Inject]
        public ISelector Selector { get; set; }

        /// <summary>
        /// All available and locked blocks
        /// </summary>
        [Tooltip("Maximum size in a number of blocks by each side")]
        [SerializeField, ReorderableList, Header("Room blocks setup")]
        protected BlockSetupInfo[] blocksSetup;

        /// <summary>
        /// Handed to the walls builder as its forbidden sectors when Start creates it.
        /// </summary>
        [SerializeField]
        protected BorderSectorInfo[] forbiddenBorders;

        /// <summary>
        /// Visual parts that should be assembled for our room
        /// </summary>
        [SerializeField, ReorderableList, Header("Room blocks parts setup")]
        private WallPrefab[] wallParts;

        /// <summary>
        /// Instantiated once under every unlocked block that RebuildRoom spawns.
        /// </summary>
        [SerializeField, EditorAssigned]
        private GameObject floorCollider;

        /// <summary>
        /// PrepareRoof always takes variation 0, and only in play mode.
        /// </summary>
        [SerializeField]
        protected PrefabWithVariations roomPartRoofPrefabs;

        /// <summary>
        /// SpawnLockedBlock uses this far variant when no neighbouring block is unlocked, and the
        /// near variant below otherwise.
        /// </summary>
        [SerializeField]
        protected PrefabWithVariations roomPartLockedFarBlockPrefab;

        [SerializeField]
        protected PrefabWithVariations roomPartLockedNearBlockPrefab;

        /// <summary>
        /// This and the modulus below feed CalculateRotationVariativity, which skips a step whose
        /// value is zero or negative.
        /// </summary>
        [SerializeField]
        protected int rotationVariativityMultiplier = 1;

        [SerializeField]
        protected int rotationVariativityModulus = 3;

        /// <summary>
        /// Spawned as the expand sign on locked blocks that share an edge with an unlocked block.
        /// </summary>
        [SerializeField]
        protected UnblockableCell UnblockableCellPrefab;

		/// <summary>
		/// Floor canvas. Should be a child of <see cref="RoomObject"/>
		/// </summary>
		[Header("Floor")]
        [SerializeField, EditorAssigned]
        private Canvas floorCanvas;

        /// <summary>
        /// Painted on a tile when the block has no RoomBlock data or that data returns no sprite
        /// for the tile.
        /// </summary>
        [SerializeField] private Sprite defaultFloorSprite;

        /// <summary>
        /// Only the four edge-sharing directions. Expand signs, sibling rebuilds and the
        /// LockedSideOnly search use this list. SpawnLockedBlock and LockedEdge loop over every
        /// BlockSide value instead.
        /// </summary>
        private static readonly BlockSide[] SiblingBlocksSide = new[] {
            BlockSide.North,
            BlockSide.East,
            BlockSide.South,
            BlockSide.West
        };

        private IFloorBuilder floorBuilder;

        private IOuterWallsBuilder wallsBuilder;

        /// <summary>
        /// Spawned object per block coordinate. RebuildRoom destroys and removes an entry before it
        /// adds a replacement at the same coordinate.
        /// </summary>
        private IDictionary<RoomCoordinates, GameObject> blocks = new Dictionary<RoomCoordinates, GameObject>();

        /// <summary>
        /// Collected by tag at the end of every rebuild and hidden while the room is activated.
        /// </summary>
        private GameObject[] roofObjects;

        /// <summary>
        /// One entry per coordinate inside MaxDimensions. It stays null until the first build, and
        /// UpdateRuntimeBlocksData treats null as a first creation.
        /// </summary>
        private List<BlockRuntimeData> blocksRuntimeData;

        /// <summary>
        /// Parent of every spawned block object, recreated in Start by CleanupBlocksRoot.
        /// </summary>
        private Transform blocksRoot;

        /// <summary>
        /// Set only at the end of a RebuildRoom that got past the RoomObject check.
        /// </summary>
        private bool isConstructed;

        public override bool IsReady => isConstructed;

        private bool IsPlaying => Application.isPlaying;

        private bool EditorMode => !Application.isPlaying;

        /// <summary>
        /// Focuses on the centre of the unlocked block nearest the main camera's look-at point. It
        /// falls back to the base position when there is no CameraController or no unlocked block.
        /// </summary>
        public override Vector3 HomeFocusPosition {
            get {
                var cameraController = Camera.main.GetComponent<CameraController>();
                if (cameraController != null) {
                    var lookAt = cameraController.LookAtPoint;
                    var blockData = FindRoomBlockClosestToPosition(lookAt, FindRoomBlockMode.Unlocked);
                    if (blockData != null) {
                        return blockData.CenterWorldPosition;
                    }
                }
                return base.HomeFocusPosition;
            }
        }
        /// <summary>
        /// Null until Start has run.
        /// </summary>
        public override IFloorBuilder FloorPainter {
            get { return floorBuilder; }
        }

        public override IOuterWallsBuilder WallsBuilder => wallsBuilder;

        /// <summary>
        /// Filters which blocks FindRoomBlockClosestToPosition compares by distance.
        /// </summary>
        private enum FindRoomBlockMode {
            Any,
            LockedAny,
            LockedEdge,
            LockedSideOnly,
            Unlocked,
        }

        /// <summary>
        /// Falls back to a single block when there is no conductor, so the block loops still run
        /// once.
        /// </summary>
        private RoomCoordinates MaxDimensions {
            get {
                return this.RoomConductor == null
                    ? RoomCoordinates.One
                    : this.RoomConductor.RoomSetupDataInfo.maxSizeInBlocks;
            }
        }

        /// <summary>
        /// In play mode the serialized setup is dropped, so unlock state comes only from
        /// SetNewSize. CreateFromEditorSetup reads it only in edit mode.
        /// </summary>
        protected void Awake() {
            base.Awake();

            //if we play the game, make sure we have new block on spot from our serialized implementation
            if (Application.isPlaying) {
                blocksSetup = null;
            }
        }

        /// <summary>
        /// The order matters. The old block root is cleared and the conductor's cell map is reset
        /// before any builder exists. In edit mode the room is then built straight away from the
        /// serialized setup.
        /// </summary>
        protected void Start() {
            base.Start();

            // Replaces any _Blocks child left in the scene, so blocks from an editor build are not
            // duplicated. It also works when that child does not exist.
            CleanupBlocksRoot();

            // Done before any block changes sector availability, so locking and unlocking in
            // RebuildRoom start from a fresh map.
            this.RoomConductor.ResetUnlockedCellsMap();

            floorBuilder =
                new FloorBuilder(floorCanvas, this.RoomConductor, RoomObject.transform) {
                };
            // Reset before any tile is painted, because RebuildRoom paints into it and then
            // commits.
            floorBuilder.Reset();

            // Presets are gathered from children once, here, so preset sectors added later are not
            // seen by the builder.
            wallsBuilder = new OuterWallsBuilder(floorCanvas) {
                Prefabs = wallParts,
                ForbiddenSectors = forbiddenBorders,
                Presets = GetComponentsInChildren<PresetWallSector>()
            };

            //add all unlocked and available blocks to the grid to draw floor
            if (!Application.isPlaying) {
                RebuildRoom(CreateFromEditorSetup());
            }
        }

        /// <summary>
        /// Runtime data is updated first so the rebuild sees the new unlock states. Toggles are
        /// reapplied last because the rebuild gathers new roof objects, whose visibility must match
        /// activation.
        /// </summary>
        public override void SetNewSize(int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate) {
            var diff = UpdateRuntimeBlocksData(unlockedBlocks);
            RebuildRoom(diff);
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateActiveRoomToggles(IsActivated);
        }

        /// <summary>
        /// Returns without marking the room constructed when RoomObject is missing. Removals run
        /// before additions because a block whose state flipped appears in both lists; the reverse
        /// order would destroy its new object.
        /// </summary>
        private void RebuildRoom(RoomDiff diff) {
            if (!RoomObject) {
                return;
            }
            Debug.Log("rebuilding " + name);

            //remove removed blocks
            foreach (var removedBlock in diff.RemovedBlocks) {
                blocks[removedBlock].DestroyNowOrLater();
                blocks.Remove(removedBlock);
            }

            //spawn new blocks
            foreach (var blockData in diff.AddedBlocks) {
                // The object is named after the block coordinate.
                var roomBlock = new GameObject(blockData.blockCoords.ToString());
                roomBlock.transform.SetParent(blocksRoot, false);
                roomBlock.transform.localPosition = blockData.LocalPos;

                //we can prepare blocks bodies just when we know all blocks on the room (exception in
                //a playing mode - it's impossible to expand interactively room in editor mode)
                if (blockData.unlocked) {
                    Instantiate(floorCollider, roomBlock.transform);
                    PrepareFloor(blockData, blockData.blockCoords, diff.AnimationsEnabled);
                    PrepareRoof(roomBlock);
                    //update forbidden sectors
                    var blockSize = RoomConductor.RoomSetupDataInfo.blockSize;
                    var origForbiden = new RoomCoordinates(
                        blockData.blockCoords.x * blockSize,
                        blockData.blockCoords.y * blockSize
                    );
                    var dims = new RoomCoordinates(blockSize, blockSize);
                    if (RoomConductor.IsSectorLocked(origForbiden, dims)) {
                        RoomConductor.ChangeSectorAvailability(origForbiden, dims, false);
                    }
                }
                else {
                    // The locked prefab is spawned first. It also locks all of the block's cells,
                    // and then an expand sign may be added.
                    SpawnLockedBlock(blockData.blockCoords, roomBlock);
                    TrySpawnExpandSign(blockData.blockCoords, roomBlock);
                }
                blocks[blockData.blockCoords] = roomBlock;
            }

            // Walls are rebuilt from a copy of the full block list on every rebuild, not only for
            // changed blocks.
            wallsBuilder.BuildWalls(blocksRoot, blocksRuntimeData.ToList(), diff.AnimationsEnabled);

            floorBuilder.Commit();
            Debug.Log("rebuilding roof...");
            // Roofs are searched by tag across the whole hierarchy after spawning, so roofs made
            // by this rebuild are included.
            roofObjects =
                transform.FindDeepChildsWithTag(roomRoofTag)
                .Select(roof => roof.gameObject)
                .ToArray();
            Debug.Log(name + " constructed!");
            isConstructed = true;
        }

        /// <summary>
        /// Destroy in play mode is deferred until the end of the frame, so a fresh root object is
        /// always created rather than reused. Edit mode needs DestroyImmediate. The new root takes
        /// the room object's position and rotation, so block LocalPos values land in room space.
        /// </summary>
        private void CleanupBlocksRoot() {
            const string blocksName = "_Blocks";
            blocksRoot = transform.Find(blocksName);
            if (blocksRoot != null && Application.isPlaying) {
                Destroy(blocksRoot.gameObject);
            } else if (blocksRoot != null) {
                DestroyImmediate(blocksRoot.gameObject);
            }
            blocksRoot = new GameObject(blocksName).transform;
            blocksRoot.SetParent(transform, false);
            blocksRoot.position = this.RoomConductor.roomObject.transform.position;
            blocksRoot.rotation = this.RoomConductor.roomObject.transform.rotation;

            roofObjects = null;
        }

        /// <summary>
        /// Marks every block as added. A block is unlocked when its coordinate is listed in
        /// blocksSetup. The result is stored as blocksRuntimeData, so a later SetNewSize diffs
        /// against it.
        /// </summary>
        private RoomDiff CreateFromEditorSetup() {
            var diff = new RoomDiff();
            blocksRuntimeData = PrepareBlockRuntimeDatas((coords, block) => {
                block.unlocked = blocksSetup.Any(info => {
                    return info.Coords == coords;
                });
                diff.AddedBlocks.Add(block);
            });
            return diff;
        }

        /// <summary>
        /// x is the outer loop, so the list runs column by column. For a 2 by 3 maximum that is
        /// (0,0),(0,1),(0,2),(1,0),… Every block starts locked and the callback may change it.
        /// </summary>
        private List<BlockRuntimeData> PrepareBlockRuntimeDatas(Action<RoomCoordinates, BlockRuntimeData> action) {
            var result = new List<BlockRuntimeData>(MaxDimensions.x * MaxDimensions.y);
            for (var x = 0; x < MaxDimensions.x; x++) {
                for (var y = 0; y < MaxDimensions.y; y++) {
                    var blockCoords = new RoomCoordinates(x, y);
                    var block = new BlockRuntimeData(blockCoords, false, RoomConductor);
                    result.Add(block);
                    action(blockCoords, block);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh list in which a block is unlocked when unlockedBlocks holds its
        /// coordinate, and keeps that RoomBlock for floor sprites. The returned diff holds only the
        /// blocks that must be respawned.
        /// </summary>
        private RoomDiff UpdateRuntimeBlocksData(List<RoomBlock> unlockedBlocks) {
            var diff = new RoomDiff();

            //create new room blocks data
            var newBlocksRuntimeData = PrepareBlockRuntimeDatas((coords, block) => {
                var existingBlock = unlockedBlocks.FirstOrDefault(b => {
                    return b.Coordinates == coords;
                });
                if (existingBlock != null) {
                    block.unlocked = true;
                    block.Block = existingBlock;
                }
            });

            //nothing to update - first creation
            if (blocksRuntimeData == null) {
                blocksRuntimeData = newBlocksRuntimeData;
                diff.AddedBlocks.AddRange(newBlocksRuntimeData);
                return diff;
            }

            // Only changes after the first build are animated.
            diff.AnimationsEnabled = true;

            //check if room needs to rebuild block
            foreach (var newBlock in newBlocksRuntimeData) {
                // Skips a block already queued as a sibling of an earlier changed block, so no
                // block is added twice.
                if (diff.AddedBlocks.Contains(newBlock)) {
                    continue;
                }
                // First requires the previous list to hold this coordinate, which holds while
                // MaxDimensions stays the same between calls.
                var oldBlock = blocksRuntimeData.First(data => {
                    return data.blockCoords == newBlock.blockCoords;
                });
                // A flipped block is respawned along with its locked edge neighbours, so their
                // prefab and expand sign are chosen again. Unlocking (1,1) in a 3 by 3 room also
                // requeues whichever of (1,0),(1,2),(0,1),(2,1) are still locked.
                if (oldBlock.unlocked != newBlock.unlocked) {
                    diff.RemovedBlocks.Add(oldBlock.blockCoords);
                    diff.AddedBlocks.Add(newBlock);
                    foreach (var blockSide in SiblingBlocksSide) {
                        //rebuild locked sibling blocks to adjust walls
                        var siblingCoords = newBlock.blockCoords.GetNeighbour(blockSide);
                        if (siblingCoords.IsInConstraints(MaxDimensions)) {
                            var siblingNewBlock = newBlocksRuntimeData.FirstOrDefault(data => {
                                return data.blockCoords == siblingCoords;
                            });
                            if (siblingNewBlock != null && !siblingNewBlock.unlocked) {
                                if (!diff.AddedBlocks.Contains(siblingNewBlock)) {
                                    diff.RemovedBlocks.Add(siblingNewBlock.blockCoords);
                                    diff.AddedBlocks.Add(siblingNewBlock);
                                }
                            }
                        }
                    }
                }
            }

            // Blocks that are not rebuilt keep their existing expand sign.
            foreach (var newBlock in newBlocksRuntimeData) {
                if (!diff.AddedBlocks.Contains(newBlock)) {
                    // Unchanged blocks keep their existing cell reference. Rebuilt blocks get a
                    // new one from TrySpawnExpandSign during RebuildRoom.
                    newBlock.UnblockableCell = blocksRuntimeData.First(data => {
                        return data.blockCoords == newBlock.blockCoords;
                    }).UnblockableCell;
                }
            }

            // Assigned before RebuildRoom runs, because SpawnLockedBlock and TrySpawnExpandSign
            // read and write this list.
            blocksRuntimeData = newBlocksRuntimeData;
            return diff;
        }

        /// <summary>
        /// Locks every cell of the block. It then picks the near or far locked prefab, depending on
        /// whether any neighbour over all BlockSide values is unlocked and inside the room bounds.
        /// </summary>
        private void SpawnLockedBlock(RoomCoordinates blockCoords, GameObject roomBlock) {
            var blockSidesCount = Enum.GetValues(typeof(BlockSide)).Length;
            var blockSize = this.RoomConductor.RoomSetupDataInfo.blockSize;

            //forbid whole block
            RoomConductor.ChangeSectorAvailability(
                new RoomCoordinates(blockCoords.x * blockSize, blockCoords.y * blockSize),
                new RoomCoordinates(blockSize, blockSize), isLocked: true);

            var wasNearBlock = false;

            //check whether any sibling block, diagonal ones included, is unlocked
            for (var i = 0; i < blockSidesCount; i++) {
                RoomCoordinates siblingCoords = blockCoords.GetNeighbour((BlockSide) i);
                var isSiblingBlockInRoomBounds = siblingCoords.IsInConstraints(MaxDimensions);
                if (isSiblingBlockInRoomBounds) {
                    var isUnlockedBlock = blocksRuntimeData
                        .Any(data => {
                            return data.blockCoords == siblingCoords && data.unlocked;
                        });
                    if (isUnlockedBlock) {
                        wasNearBlock = true;
                        break;
                    }
                }
            }

            // A per-block seed for the prefab variation and rotation. Block (2,5) gives 205, and
            // values stay distinct while y is below 100.
            var blockExt = blockCoords.x * 100 + blockCoords.y;

            var roomBlockinfo = wasNearBlock ? roomPartLockedNearBlockPrefab.GetVariation(blockExt) : roomPartLockedFarBlockPrefab.GetVariation(blockExt);
            if (roomBlockinfo != null) {
                var blockInst = Instantiate(roomBlockinfo, roomBlock.transform);
                blockInst.SetNoSaveFlags(true);
                // Rotation comes from the same seed, so a block keeps its look across rebuilds.
                blockInst.transform.localRotation = CalculateRotationVariativity(blockExt);
            }
        }

        /// <summary>
        /// Spawn functional cell only if block is free
        /// </summary>
        /// <param name="blockCoords"></param>
        /// <param name="roomBlock"></param>
        private void TrySpawnExpandSign(RoomCoordinates blockCoords, GameObject roomBlock) {
            //hide expand sign in a tutorial mode
            if (IsPlaying && !Game.IsInMainMode) {
                return;
            }
            var foundExpandCellSides = new List<BlockSide>();
            foreach (var blockSide in SiblingBlocksSide) {
                RoomCoordinates siblingCoords = blockCoords.GetNeighbour(blockSide);
                var isSiblingBlockInRoomBounds = siblingCoords.IsInConstraints(MaxDimensions);
                if (isSiblingBlockInRoomBounds) {
                    var isUnlockedBlock = blocksRuntimeData
                        .Any(data => {
                            return data.blockCoords == siblingCoords && data.unlocked;
                        });
                    if (isUnlockedBlock) {
                        foundExpandCellSides.Add(blockSide);
                    }
                }
            }

            // No sign is spawned when no edge neighbour is unlocked.
            if (foundExpandCellSides.Any()) {
                var cell = Instantiate(UnblockableCellPrefab);
                cell.transform.SetParent(roomBlock.transform, false);
                cell.Initialize(blockCoords, foundExpandCellSides);
                // The cell's expand request is routed to this view's StartExpand.
                cell.ExpandRequested += StartExpand;
                cell.gameObject.SetNoSaveFlags(true);
                // The cell is stored on this block's runtime entry, so previews and the
                // parameterless StartExpand can find it.
                blocksRuntimeData.First(data => {
                    return data.blockCoords == blockCoords;
                }).UnblockableCell = cell;
                if (Application.isPlaying) {
                    // In play mode the sign starts with its preview hidden until StartExpand
                    // chooses a block.
                    cell.ShowPreview(false);
                }
            }
        }

        /// <summary>
        /// Roofs are spawned only in play mode.
        /// </summary>
        private void PrepareRoof(GameObject roomBlock) {
            if (EditorMode) {
                return;
            }

            var roomRoofPartInfo = roomPartRoofPrefabs.GetVariation(0);
            if (roomRoofPartInfo != null) {
                var roof = Instantiate(roomRoofPartInfo);
                roof.SetNoSaveFlags(true);
                roof.transform.SetParent(roomBlock.transform, false);
            }
        }

        /// <summary>
        /// Paints FloorTilesCount by FloorTilesCount tiles per block, offset by the block
        /// coordinate times that count. With 3 tiles, block (1,2) has its local tile (0,0) at floor
        /// tile (3,6).
        /// </summary>
        private void PrepareFloor(BlockRuntimeData data, RoomCoordinates blockCoords, bool animate) {
            var blockTiles = this.RoomConductor.RoomSetupDataInfo.FloorTilesCount;
            var offset = blockCoords * blockTiles;
            for (var i = 0; i < blockTiles; i++) {
                for (var k = 0; k < blockTiles; k++) {
                    var sprite = data.Block?.GetFloorSprite(new RoomCoordinates(i, k)) ?? defaultFloorSprite;
                    var coords = new RoomCoordinates(i, k) + offset;
                    if (animate) {
                        // Animated painting delays each tile by a random 0 to 0.4 seconds, so
                        // tiles appear staggered. The loop variables are copied into coords and
                        // sprite before the closure captures them.
                        DOVirtual.DelayedCall(Random.value * 0.4f, () => {
                            floorBuilder.PaintTile(coords, new Identifiable<Sprite>(sprite), animate);
                        });
                    }
                    else {
                        floorBuilder.PaintTile(coords, new Identifiable<Sprite>(sprite), animate);
                    }
                }
            }
        }

        /// <summary>
        /// The overhead expand icons keep tracking their world position only while the room is
        /// activated or still at expand level 0.
        /// </summary>
        public override void SetActiveState(bool state) {
            base.SetActiveState(state);

            UpdateActiveRoomToggles(IsActivated);

            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
                expandOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;

            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
                expandPendingOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
        }

        /// <summary>
        /// Expands at the first block in list order that has an expand sign. First throws when no
        /// block has one.
        /// </summary>
        public override void StartExpand() {
            BlockRuntimeData blockData =
                blocksRuntimeData.First(data => data.UnblockableCell != null);
            StartExpand(blockData.UnblockableCell.BlockCoords);
        }

        /// <summary>
        /// Each gate ends the call without expanding. Next comes the tutorial gate, then
        /// activation, then level availability, then any wall equipment on the block's border.
        /// </summary>
        public void StartExpand(RoomCoordinates blockIdx) {

            if (EquipmentManager.hasSelection || PersonManager.hasSelection || Selector.HasAnythingSelected) {
                if (EquipmentManager.hasSelection) {
                    EquipmentManager.SelectEquipmentRequest(-1);
                }

                if (PersonManager.hasSelection) {
                    PersonManager.SelectCharacterRequest(-1);
                }

                if (Selector.HasAnythingSelected) {
                    Selector.DeselectAll();
                }

                return;
            }

            if (LogicTutorial.IsAnyTutorialRunning 
                && !LogicTutorial.IsTutorialRunning<ExpandTutorialSequence>()) {
                return;
            }

            if (!IsActivated) {
                return;
            }

            Debug.Log($"{expandAvailabilityState}");
            if (expandAvailabilityState == ExpandAvailabilityState.ExpandAvailable) {
                // Materialised once, so the lazy equipment scan runs a single time.
                var blockages = GetExpandBlockingWallEquipment(blockIdx).ToArray();

                if (blockages.Length > 0) {
                    Debug.Log($"Expand is blocked by wall equipment! Count: {blockages.Length}");
                    var selectedEquipment = RoomsPresenter.equipmentInteractionProvider.selectedEquipmentId;
                    // The selected equipment is deselected if it is one of the blockers, before
                    // all blockers are highlighted.
                    if (selectedEquipment != EquipmentData.InvalidId && blockages.Contains(selectedEquipment)) {
                        RoomsPresenter.equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment);
                    }

                    foreach (var i in blockages) {
                        RoomsPresenter.equipmentInteractionProvider.
                            GetEquipmentActor(i)?.
                            SetWrongPlacementHighlight(5.0f);
                    }

                    SendOnCannotExpand(CannotExpandReason.BlockedByWallEquipment);
                    return;
                }

                // Only when the prepare request returns true is the preview shown, and only on the
                // chosen block's expand sign.
                if (SendPrepareToExpandRequest()) {
                    var cameraController = Camera.main.GetComponent<CameraController>();
                    if (cameraController != null) {
                        var lookAt = cameraController.LookAtPoint;
                        var blockData =
                            FindRoomBlockClosestToPosition(lookAt, FindRoomBlockMode.LockedSideOnly);
                        if (blockData != null) {
                            var blockSDPos = blockData.CenterWorldPosition;
                        }
                    }

                    foreach (var blockData in blocksRuntimeData) {
                        if (blockData.UnblockableCell != null) {
                            blockData.UnblockableCell.ShowPreview(blockData.blockCoords == blockIdx);
                        }
                    }
                }
            }
            else {
                SendOnCannotExpand(CannotExpandReason.AvailableAtLevel);
                return;
            }

            // Reached whenever expansion is available and unblocked, whatever the prepare request
            // returned. The block coordinate is sent as the integer from ToInt.
            RequestStartExpand(blockIdx.ToInt());
        }

        /// <summary>
        /// Centres the camera on the block's centre, shifted by the offset for a HUD anchor point.
        /// halfOfBlock uses integer division, so with blockSize 3 block (2,0) centres on cell
        /// (7,1). It returns true on every path.
        /// </summary>
        public override bool CheckForExpandStart(int blockIndex) {
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController == null || blockIndex < 0) {
                return true;
            }
            //center camera on expanded block
            var halfOfBlock = new RoomCoordinates(RoomConductor.RoomSetupDataInfo.blockSize/2, RoomConductor.RoomSetupDataInfo.blockSize/2);
            var blockIdx = RoomCoordinates.FromInt(blockIndex);
            var blockCenter = RoomConductor.roomObject.transform.TransformPoint(RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(blockIdx*RoomConductor.RoomSetupDataInfo.blockSize+halfOfBlock));
            var offset = cameraController.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointLeft025.anchorMin);
            // The offset's y is applied to world z, and height is fixed at 0.
            cameraController.CenterCameraOn(new Vector3(blockCenter.x + offset.x, 0, blockCenter.z + offset.y));

            return true;
        }

        /// <summary>
        /// Hides every expand preview before the base handling.
        /// </summary>
        public override void ExpandEnded() {
            foreach (var blockData in blocksRuntimeData) {
                blockData.UnblockableCell?.ShowPreview(false);
            }

            base.ExpandEnded();
        }

        /// <summary>
        /// Only the whole-room zone is handled here. Other zones go to the base, and a point is the
        /// world position of a random cell in unlocked space.
        /// </summary>
        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position) {
            if (zoneName != RoomZone.wholeRoom) {
                return base.GenerateRandomPointInsideZone(zoneName, out position);
            }
            RoomCoordinates localCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out localCoords)) {
                var coordsMapper = RoomConductor.coordsMapper;
                var roomObject = RoomConductor.roomObject;
                position = roomObject.transform.TransformPoint(coordsMapper.ConvertPositionFromRoomCooordinates(localCoords));
                return true;
            }
            else {
                position = Vector3.zero;
                return false;
            }
        }

        public override bool HasZone(string destinationZoneName) {
            // True for the whole-room zone, otherwise whatever the base reports.
            return !(destinationZoneName != RoomZone.wholeRoom) || base.HasZone(destinationZoneName);
        }

        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition) {
            if (zoneName == RoomZone.wholeRoom) {
                RoomCoordinates localCoords;
                if (GenerateRandomPointInsideUnlockedSpace(out localCoords)) {
                    var coordsMapper = RoomConductor.coordsMapper;
                    localPosition = coordsMapper.ConvertPositionFromRoomCooordinates(localCoords);
                    return true;
                } else {
                    localPosition = Vector3.zero;
                    return false;
                }
            } else {
                return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
            }
        }

        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation) {
            if (zoneName != RoomZone.wholeRoom) {
                return base.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
            }
            RoomCoordinates localCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out localCoords)) {
                var coordsMapper = RoomConductor.coordsMapper;
                var roomObject = RoomConductor.roomObject;
                position = roomObject.transform.TransformPoint(coordsMapper.ConvertPositionFromRoomCooordinates(localCoords));
                // A random heading around the vertical axis.
                rotation = Quaternion.AngleAxis(Random.Range(0f, 360f-Mathf.Epsilon), Vector3.up);
                return true;
            } else {
                position = Vector3.zero;
                rotation = Quaternion.identity;
                return false;
            }
        }

        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation) {
            if (zoneName != RoomZone.wholeRoom) {
                return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
            }
            RoomCoordinates localCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out localCoords)) {
                var coordsMapper = RoomConductor.coordsMapper;
                localPosition = coordsMapper.ConvertPositionFromRoomCooordinates(localCoords);
                rotation = Quaternion.AngleAxis(Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);
                return true;
            } else {
                localPosition = Vector3.zero;
                rotation = Quaternion.identity;
                return false;
            }
        }

        /// <summary>
        /// Picks an unlocked block uniformly, then a cell inside it. Unity's integer Random.Range
        /// excludes the maximum, so with blockSize 3 each offset is 0 or 1. It returns false when
        /// there is no data or no block is unlocked.
        /// </summary>
        private bool GenerateRandomPointInsideUnlockedSpace(out RoomCoordinates position) {
			var unlocked = blocksRuntimeData?.Where(data => data.unlocked).ToArray();
			if (unlocked != null && unlocked.Length > 0) {
				var randomBlock = unlocked[Random.Range(0, unlocked.Length)];
				position = new RoomCoordinates(
					randomBlock.blockCoords.x*RoomConductor.RoomSetupDataInfo.blockSize + Random.Range(0, RoomConductor.RoomSetupDataInfo.blockSize - 1),
					randomBlock.blockCoords.y*RoomConductor.RoomSetupDataInfo.blockSize + Random.Range(0, RoomConductor.RoomSetupDataInfo.blockSize - 1)
				);
				return true;
			} else {
				position = RoomCoordinates.Zero;
				return false;
			}
        }

        /// <summary>
        /// When the caller gave no starting position, the search starts centred in the unlocked
        /// block nearest the camera focus, and the passed options are changed. With blockSize 3,
        /// block (1,2) and size (2,1), it starts at (3,6)+(1,1)-(1,0)=(3,7).
        /// </summary>
        public override EquipmentPlacement FindFreeSpaceForEquipment(IEquipmentActor actor, [NotNull] FindPlacementOptions placementOptions) {
            if (placementOptions.StartingSearchPosition != null) {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController == null) {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            var lookAt = cameraController.LookAtPoint;
            var blockData =
                FindRoomBlockClosestToPosition(lookAt, FindRoomBlockMode.Unlocked);
            if (blockData == null) {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            var equipmentSize = actor.size;
            var blockCoords = blockData.blockCoords;
            var halfOfBlock = new RoomCoordinates(RoomConductor.RoomSetupDataInfo.blockSize/2, RoomConductor.RoomSetupDataInfo.blockSize/2);
            var origPosition = new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize, blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize) + halfOfBlock - new RoomCoordinates(equipmentSize.x/2, equipmentSize.y/2);
            placementOptions.StartingSearchPosition = origPosition;
            return base.FindFreeSpaceForEquipment(actor, placementOptions);
        }

        /// <summary>
        /// Roofs are hidden while the room is active and shown otherwise. Entries destroyed since
        /// they were gathered are skipped.
        /// </summary>
        protected override void UpdateActiveRoomToggles(bool state) {
            base.UpdateActiveRoomToggles(state);
            if (roofObjects != null) {
                foreach (var roof in roofObjects) {
                    if (roof) {
                        roof.SetActive(!state);
                    }
                }
            }
        }

        /// <summary>
        /// With multiplier 1 and modulus 3, seed 205 gives 205 % 3 = 1 and so Angles[1]. The final
        /// modulo keeps the index inside the angles table.
        /// </summary>
        private Quaternion CalculateRotationVariativity(int inputIndex) {
            if (rotationVariativityMultiplier > 0) {
                inputIndex *= rotationVariativityMultiplier;
            }

            if (rotationVariativityModulus > 0) {
                inputIndex %= rotationVariativityModulus;
            }

            return GalraLio.Utils.Rotation.Angles[inputIndex%GalraLio.Utils.Rotation.Angles.Length];
        }

        /// <summary>
        /// A floor tile spans blockSize times cellSize divided by FloorTilesCount world units. The
        /// local point is divided by that size and rounded to tile coordinates.
        /// </summary>
        public override RoomCoordinates GetFloorCoordinates(Vector3 worldPoint) {
            float cellSize = this.RoomConductor.coordsMapper.cellSize;
            IRoomSetupDataInfo infoInfo = RoomConductor.RoomSetupDataInfo;
            var nodeSize = infoInfo.blockSize * cellSize / infoInfo.FloorTilesCount;
            var localPoint = RoomObject.transform.InverseTransformPoint(worldPoint);
            var coords = RoomCoordinates.Round(localPoint.x/nodeSize, localPoint.z/nodeSize);
            return coords;
        }

        /// <summary>
        /// Maps floor tile coordinates to a block by integer division. With 3 tiles per block,
        /// (7,2) becomes block (2,0). Negative input is rejected because truncating division would
        /// put -1 into block 0.
        /// </summary>
        public override RoomCoordinates GetBlockIndex(RoomCoordinates coords) {
            var result = coords;
            if (result.x < 0 || result.y < 0) {
                return RoomCoordinates.InvalidPosition;
            }

            return new RoomCoordinates(result.x / RoomConductor.RoomSetupDataInfo.FloorTilesCount, result.y / RoomConductor.RoomSetupDataInfo.FloorTilesCount);
        }

        /// <summary>
        /// A linear scan that returns null when no block passes the filter. A strictly smaller
        /// distance is required, so ties keep the earlier block in list order.
        /// </summary>
        private BlockRuntimeData FindRoomBlockClosestToPosition(Vector3 worldPosition, FindRoomBlockMode findMode) {
            var minDist = float.MaxValue;
            BlockRuntimeData result = null;
            var blockSidesCount = Enum.GetValues(typeof(BlockSide)).Length;
            foreach (var data in blocksRuntimeData) {
                var doCheckDistance = false;
                switch (findMode) {
                    case FindRoomBlockMode.Any:
                        doCheckDistance = true;
                        break;
                    case FindRoomBlockMode.LockedAny:
                        if (!data.unlocked) {
                            doCheckDistance = true;
                        }
                        break;
                    case FindRoomBlockMode.LockedEdge:
                        //possible check distance if any block side is unlocked
                        for (var i = 0; i < blockSidesCount; i++) {
                            var siblingCoords = data.blockCoords.GetNeighbour((BlockSide)i);
                            var isSiblingBlockInRoomBounds = siblingCoords.IsInConstraints(MaxDimensions);
                            if (isSiblingBlockInRoomBounds) {
                                if (blocksRuntimeData.First(sibingData => {
                                    return sibingData.blockCoords == siblingCoords;
                                }).unlocked) {
                                    doCheckDistance = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case FindRoomBlockMode.LockedSideOnly:
                        //possible check distance if side block is unlocked
                        for (var i = 0; i < SiblingBlocksSide.Length; i++) {
                            var siblingCoords = data.blockCoords.GetNeighbour(SiblingBlocksSide[i]);
                            var isSiblingBlockInRoomBounds = siblingCoords.IsInConstraints(MaxDimensions);
                            if (isSiblingBlockInRoomBounds) {
                                if (blocksRuntimeData.First(sibingData => {
                                    return sibingData.blockCoords == siblingCoords;
                                }).unlocked) {
                                    doCheckDistance = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case FindRoomBlockMode.Unlocked:
                        if (data.unlocked) {
                            doCheckDistance = true;
                        }
                        break;
                    default:
                        break;
                }

                if (doCheckDistance) {
                    var doCheckDist = Vector3.Distance(data.CenterWorldPosition, worldPosition);
                    if (doCheckDist < minDist) {
                        minDist = doCheckDist;
                        result = data;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An iterator, so the block lookup and the scan run only when it is enumerated. It yields
        /// ids of this room's wall-mounted equipment lying on a line just outside the block. With
        /// origin (3,0) and blockSize 3, heading 0 matches y equal to 3 with x from 2 to 6.
        /// </summary>
        private IEnumerable<int> GetExpandBlockingWallEquipment(RoomCoordinates coords) {
            var blockOriginCoords = blocksRuntimeData.First(data => {
                return data.blockCoords == coords;
            }).OriginCoords;

            if (!blockOriginCoords.IsValid) {
                yield break;
            }

            var blockSize = RoomConductor.RoomSetupDataInfo.blockSize;
            foreach (var equipment in RoomsPresenter.equipmentInteractionProvider.Equipment.Values) {
                if (!equipment.equipmentInfo.roomName.ToString().Equals(RoomName) ||
                    !equipment.wallMounted) {
                    continue;
                }

                var actorPlacement = equipment.placement;
                var orientedSize = equipment.orientedSize;

                // Headings 2 and 3 also add the oriented size before comparing. Headings outside 0
                // to 3 yield nothing.
                switch (actorPlacement.Heading) {
                    case 0:
                        if (actorPlacement.Position.y != blockOriginCoords.y + blockSize ||
                            actorPlacement.Position.x < blockOriginCoords.x - 1 ||
                            actorPlacement.Position.x > blockOriginCoords.x + blockSize) {
                            continue;
                        }
                        else
                            yield return equipment.id;
                        break;
                    case 1:
                        if (actorPlacement.Position.x != blockOriginCoords.x + blockSize ||
                            actorPlacement.Position.y < blockOriginCoords.y - 1 ||
                            actorPlacement.Position.y > blockOriginCoords.y + blockSize) {
                            continue;
                        }
                        else
                            yield return equipment.id;
                        break;
                    case 2:
                        if (actorPlacement.Position.y + orientedSize.y != blockOriginCoords.y - 1 ||
                            actorPlacement.Position.x < blockOriginCoords.x - 1 ||
                            actorPlacement.Position.x > blockOriginCoords.x + blockSize) {
                            continue;
                        }
                        else
                            yield return equipment.id;
                        break;
                    case 3:
                        if (actorPlacement.Position.x + orientedSize.x != blockOriginCoords.x - 1 ||
                            actorPlacement.Position.y < blockOriginCoords.y - 1 ||
                            actorPlacement.Position.y > blockOriginCoords.y + blockSize) {
                            continue;
                        }
                        else
                            yield return equipment.id;
                        break;
                }
            }
        }
    }
}
