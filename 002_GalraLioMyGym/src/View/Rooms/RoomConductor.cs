/*
 * Tracks which cells of a grid room are taken by floor equipment and by wall-mounted equipment,
 * and which cells are locked, using three bitmaps built in Awake at the room's maximum size.
 * CheckOccupationMap tests an actor against bounds, locks and both maps without writing.
 * AddEquipmentToOccupationMap writes the actor's rectangles and returns a PlacementResult
 * recording them, which RemoveEquipmentFromOccupationMap later uses to clear the same cells.
 * FindFreeSpace and FindFreeSpaceOnWall walk a spiral outward from a clamped start cell to find a
 * fitting spot. The zone methods turn a named zone, or the whole room, into a center or random
 * point in local or world space.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.RenderHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
	/// <summary>
	/// ExecuteInEditMode makes Awake and Start run in the editor as well, which is why Start checks
	/// Application.isPlaying before hiding the grid.
	/// </summary>
	[AddComponentMenu("Kingdom/View/Rooms/Room Conductor")]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class RoomConductor : MonoBehaviour
	{
		/// <summary>
		/// Awake replaces a null value with this component's own GameObject, so later code can use
		/// it without a null check.
		/// </summary>
		[Tooltip("Optional. If None - GameObject on which RoomConductor is placed will be used.")]
		public GameObject roomObject;

		/// <summary>
		/// Its cellSize scales every whole-room position and the grid size; Awake forces an update
		/// on it before anything else reads it.
		/// </summary>
		public CoordsMapper coordsMapper;

		/// <summary>
		/// Names may repeat: the center methods use the first match, while the random-point methods
		/// pick among all matches.
		/// </summary>
		[ReorderableList]
		public RoomZone[] zones;

		// mutable parameters
		[SerializeField] private RoomSetupData roomSetupData = new RoomSetupData();

		/// <summary>
		/// The live room size: placement bounds, spiral limits and whole-room positions all use it,
		/// while the bitmaps keep the maximum size, so changing it never reallocates them.
		/// </summary>
		private RoomCoordinates currentSize;

		/// <summary>
		/// Found among the room object's children and may stay null; every use checks for null
		/// first.
		/// </summary>
		private DrawGrid drawGrid;
		/// <summary>
		/// Floor cells taken by equipment that occupies floor space.
		/// </summary>
		private MathHelpers.OccupationBitMap occupationMap;
		/// <summary>
		/// Wall cells taken by wall-mounted equipment, including the actor's wall margin.
		/// </summary>
		private MathHelpers.OccupationBitMap wallOccupationMap;
		/// <summary>
		/// A set bit marks a locked cell: ChangeSectorAvailability sets bits when isLocked is true,
		/// and CheckUnlockedCellsMap passes only when no bit in the area is set.
		/// </summary>
		private MathHelpers.OccupationBitMap unlockedCellsMap;


		/// <summary>
		/// True only when a grid exists, its GameObject is active in the hierarchy and the
		/// component is enabled.
		/// </summary>
		public bool GridActive
		{
			get
			{
				return drawGrid != null && drawGrid.gameObject.activeInHierarchy && drawGrid.enabled;
			}
		}

		/// <summary>
		/// Falls back to white when no grid was found.
		/// </summary>
		public Color GridColor
		{
			get { return drawGrid != null ? drawGrid.color : Color.white; }
		}

		public RoomCoordinates RoomSize
		{
			get { return currentSize; }
		}

		/// <summary>
		/// Exposes the serialized setup data read-only; Awake reads the initial and maximum sizes
		/// through it.
		/// </summary>
		public IRoomSetupDataInfo RoomSetupDataInfo
		{
			get { return roomSetupData; }
		}

		/// <summary>
		/// roomObject is resolved before the grid search because that search runs on roomObject;
		/// the setup data is null-guarded before its sizes are read. Awake does not resize the grid
		/// itself; only SetCurrentSize does.
		/// </summary>
		[UsedImplicitly]
		private void Awake()
		{
			// get or set current room go
			if (roomObject == null)
			{
				roomObject = transform.gameObject;
			}

			// get or set grid component
			if (drawGrid == null)
			{
				drawGrid = roomObject.GetComponentInChildren<DrawGrid>();
			}

			// update coords mapper
			coordsMapper.Update(forceUpdate: true);

			// set initial
			if (roomSetupData == null)
			{
				roomSetupData = new RoomSetupData();
			}

			// set data
			currentSize = RoomSetupDataInfo.initialSizeInCells;
			RoomCoordinates maxRoomSize = RoomSetupDataInfo.maxSizeInCells;
			occupationMap = new MathHelpers.OccupationBitMap(maxRoomSize.x, maxRoomSize.y);
			wallOccupationMap = new MathHelpers.OccupationBitMap(maxRoomSize.x, maxRoomSize.y);
			unlockedCellsMap = new MathHelpers.OccupationBitMap(maxRoomSize.x, maxRoomSize.y);
		}

		[UsedImplicitly]
		private void Start()
		{
			// In play mode the grid starts hidden; in the editor it stays visible.
			if (drawGrid != null && Application.isPlaying)
			{
				drawGrid.gameObject.SetActive(false);
			}

			// Passing true includes inactive children, so equipment actors that were disabled in
			// the scene are all switched on at start.
			IEquipmentActor[] basicActors = roomObject.GetComponentsInChildren<IEquipmentActor>(true);
			if (basicActors != null)
			{
				foreach (IEquipmentActor a in basicActors)
				{
					a.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Only the bounds and the grid change; bitmap contents are left as they are.
		/// </summary>
		public void SetCurrentSize(RoomCoordinates size)
		{
			currentSize = size;
			UpdateGrid();
		}

		/// <summary>
		/// Unlike CheckOccupationMap, this skips the room-bounds and locked-cell tests and checks
		/// only the two occupation maps. Both checks run before any write, so an Invalid result
		/// leaves the maps unchanged. Example: a floor actor at (2,3) of oriented size 2x1 whose
		/// cells are free sets cells (2,3) and (3,3) and returns OccupiesFloor with that position
		/// and size.
		/// </summary>
		public PlacementResult AddEquipmentToOccupationMap(IEquipmentActor actor)
		{
			RoomCoordinates position = actor.placement.Position;
			RoomCoordinates orientedSize = actor.orientedSize;

			bool occupiesFloor = actor.occupiesFloorSpace;
			bool occupiesWall = actor.wallMounted;

			// An actor that uses neither floor nor wall touches no map and is reported as
			// NoOccupation.
			if (!occupiesFloor && !occupiesWall)
				return new PlacementResult(PlacementResult.OccupationState.NoOccupation);

			if (occupiesFloor && occupationMap.IsAnyOccupied(position.x, position.y, orientedSize.x, orientedSize.y))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			RoomCoordinates wallPositionWithMargin = actor.wallPositionWithMargin;
			RoomCoordinates orientedWallSizeWithMargin = actor.orientedWallSizeWithMargin;

			if (occupiesWall && wallOccupationMap.IsAnyOccupied(wallPositionWithMargin.x, wallPositionWithMargin.y, orientedWallSizeWithMargin.x, orientedWallSizeWithMargin.y))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			// The rectangle of a map the actor does not use is stored as Zero; removal reads each
			// rectangle only when the state says that map was written.
			RoomCoordinates newFloorOccupationMapPosition;
			RoomCoordinates newFloorOccupationMapOrientedSize;

			if (occupiesFloor)
			{
				newFloorOccupationMapPosition = position;
				newFloorOccupationMapOrientedSize = orientedSize;

				occupationMap.Set(position.x, position.y, orientedSize.x, orientedSize.y, true);
			}
			else
			{
				newFloorOccupationMapPosition = RoomCoordinates.Zero;
				newFloorOccupationMapOrientedSize = RoomCoordinates.Zero;
			}

			RoomCoordinates newWallOccupationMapPosition;
			RoomCoordinates newWallOccupationMapOrientedSize;

			if (occupiesWall)
			{
				newWallOccupationMapPosition = wallPositionWithMargin;
				newWallOccupationMapOrientedSize = orientedWallSizeWithMargin;

				wallOccupationMap.Set(wallPositionWithMargin.x, wallPositionWithMargin.y, orientedWallSizeWithMargin.x,
					orientedWallSizeWithMargin.y, true);
			}
			else
			{
				newWallOccupationMapPosition = RoomCoordinates.Zero;
				newWallOccupationMapOrientedSize = RoomCoordinates.Zero;
			}

			return new PlacementResult(
				occupiesFloor && occupiesWall
					? PlacementResult.OccupationState.OccupiesFloorAndWall
					: occupiesFloor
						? PlacementResult.OccupationState.OccupiesFloor
						: PlacementResult.OccupationState.OccupiesWall,
				newFloorOccupationMapPosition,
				newFloorOccupationMapOrientedSize,
				newWallOccupationMapPosition,
				newWallOccupationMapOrientedSize
			);
		}

		/// <summary>
		/// Clears exactly the rectangles recorded at add time, chosen by the state, then overwrites
		/// the caller's result with NoOccupation through ref, so a second call with the same
		/// variable changes nothing.
		/// </summary>
		public void RemoveEquipmentFromOccupationMap(ref PlacementResult placementResult)
		{
			if (placementResult.State == PlacementResult.OccupationState.OccupiesFloor ||
				placementResult.State == PlacementResult.OccupationState.OccupiesFloorAndWall)
			{
				RoomCoordinates position = placementResult.OccupationMapPosition;
				RoomCoordinates orientedSize = placementResult.OccupationMapOrientedSize;

				occupationMap.Set(position.x, position.y, orientedSize.x, orientedSize.y, false);
			}

			if (placementResult.State == PlacementResult.OccupationState.OccupiesWall ||
				placementResult.State == PlacementResult.OccupationState.OccupiesFloorAndWall)
			{
				RoomCoordinates wallPosition = placementResult.WallOccupationMapPosition;
				RoomCoordinates orientedWallSize = placementResult.WallOccupationMapOrientedSize;

				wallOccupationMap.Set(wallPosition.x, wallPosition.y, orientedWallSize.x, orientedWallSize.y, false);
			}

			placementResult = new PlacementResult(PlacementResult.OccupationState.NoOccupation);
		}

		/// <summary>
		/// Read-only counterpart of AddEquipmentToOccupationMap that returns only the state,
		/// without rectangles. With alsoCheckConstraints false the bounds and lock tests are
		/// skipped. Those tests run before the NoOccupation shortcut, so an actor that occupies
		/// nothing still comes back Invalid when it is out of bounds or on a locked cell.
		/// </summary>
		public PlacementResult CheckOccupationMap(IEquipmentActor actor, bool alsoCheckConstraints = true)
		{
			RoomCoordinates position = actor.placement.Position;
			RoomCoordinates orientedSize = actor.orientedSize;

			bool occupiesFloor = actor.occupiesFloorSpace;
			bool occupiesWall = actor.wallMounted;

			if (alsoCheckConstraints && !position.IsInConstraints(orientedSize, currentSize))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			if (alsoCheckConstraints && !CheckUnlockedCellsMap(actor.placement.Position, orientedSize))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			if (!occupiesFloor && !occupiesWall)
				return new PlacementResult(PlacementResult.OccupationState.NoOccupation);

			if (occupiesFloor && occupationMap.IsAnyOccupied(position.x, position.y, orientedSize.x, orientedSize.y))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			RoomCoordinates wallPositionWithMargin = actor.wallPositionWithMargin;
			RoomCoordinates orientedWallSizeWithMargin = actor.orientedWallSizeWithMargin;

			if (occupiesWall && wallOccupationMap.IsAnyOccupied(wallPositionWithMargin.x, wallPositionWithMargin.y, orientedWallSizeWithMargin.x, orientedWallSizeWithMargin.y))
			{
				return new PlacementResult(PlacementResult.OccupationState.Invalid);
			}

			return new PlacementResult(
				occupiesFloor && occupiesWall
					? PlacementResult.OccupationState.OccupiesFloorAndWall
					: occupiesFloor
						? PlacementResult.OccupationState.OccupiesFloor
						: PlacementResult.OccupationState.OccupiesWall);
		}

		/// <summary>
		/// Resizes the lock map first when the maximum size in the setup data no longer matches it,
		/// then resets it.
		/// </summary>
		public void ResetUnlockedCellsMap()
		{
			RoomCoordinates maxRoomSize = RoomSetupDataInfo.maxSizeInCells;
			if (unlockedCellsMap.sizeX != maxRoomSize.x || unlockedCellsMap.sizeY != maxRoomSize.y)
			{
				unlockedCellsMap.Resize(maxRoomSize.x, maxRoomSize.y);
			}
			unlockedCellsMap.Reset();
		}

		/// <summary>
		/// isLocked true marks the rectangle locked and false unlocks it; the other bits keep their
		/// values.
		/// </summary>
		public void ChangeSectorAvailability(RoomCoordinates origin, RoomCoordinates size, bool isLocked)
		{
			unlockedCellsMap.Set(origin.x, origin.y, size.x, size.y, isLocked);
		}

		/// <summary>
		/// True when no cell of the rectangle is locked.
		/// </summary>
		public bool CheckUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates orientedSize)
		{
			return !unlockedCellsMap.IsAnyOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
		}

		/// <summary>
		/// True only when every cell is locked, so a partly locked rectangle is neither locked here
		/// nor free in CheckUnlockedCellsMap.
		/// </summary>
		public bool IsSectorLocked(RoomCoordinates origin, RoomCoordinates orientedSize)
		{
			return unlockedCellsMap.IsAllOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
		}

		/// <summary>
		/// Returns the valid floor placement found nearest the start along the spiral, or Invalid
		/// when nothing fits. The start is clamped into the current room: in a 10x8 room a
		/// requested start of (15,-3) becomes (9,0). The two spiral limits are twice the larger
		/// distance from the start to either room edge, along x and along y; for start (9,0) that
		/// gives 18 and 16.
		/// </summary>
		public EquipmentPlacement FindFreeSpace(RoomCoordinates size, FindPlacementOptions placementOptions)
		{
			if (!size.IsValidSize)
				return EquipmentPlacement.Invalid;

			RoomCoordinates origin = placementOptions.StartingSearchPosition.HasValue
				? new RoomCoordinates(
					Math.Max(0, Math.Min(currentSize.x - 1, placementOptions.StartingSearchPosition.Value.x)),
					Math.Max(0, Math.Min(currentSize.y - 1, placementOptions.StartingSearchPosition.Value.y)))
				: RoomCoordinates.Zero;

			int maxSpiralPoints = Math.Max(currentSize.x - origin.x, origin.x) * 2;
			int maxRadius = Math.Max(currentSize.y - origin.y, origin.y) * 2;

			EquipmentPlacement bestMatch = EquipmentPlacement.Invalid;
			float bestMatchDistance = float.MaxValue;

			foreach (MathHelpers.Spiral2DIterator.Result spiralResult in MathHelpers.Spiral2DIterator.Iterate(maxSpiralPoints, maxRadius))
			{
				// Reset for each spiral point, so a placement from an earlier point cannot carry
				// over.
				EquipmentPlacement placement = EquipmentPlacement.Invalid;

				RoomCoordinates testOrigin = new RoomCoordinates(spiralResult.x + origin.x,
					spiralResult.y + origin.y);

				// is test point valid?
				if (testOrigin.IsValid)
				{
					// When rotation is allowed this branch always runs and tries the unrotated
					// footprint first. The rotated branch below runs when that footprint does not
					// fit here, or when NoRotate is set and the heading is odd.
					if (!placementOptions.NoRotate || (placementOptions.InitialHeading % 2 == 0))
					{
						// The footprint must lie inside the current size and touch no locked cell;
						// NoObjectsCollisions skips only the floor-occupation test. The wall map
						// is not consulted here.
						if ((testOrigin.x + size.x <= currentSize.x && testOrigin.y + size.y <= currentSize.y) &&
							(placementOptions.NoObjectsCollisions || !occupationMap.IsAnyOccupied(testOrigin.x, testOrigin.y, size.x, size.y)) &&
							!unlockedCellsMap.IsAnyOccupied(testOrigin.x, testOrigin.y, size.x, size.y))
						{
							// Heading 0 is the unrotated orientation and heading 1 is the rotated
							// one. With NoRotate, the requested heading is kept.
							placement = new EquipmentPlacement(testOrigin, placementOptions.NoRotate ? placementOptions.InitialHeading : 0);
						}
					}
					// The rotated footprint is tried when the unrotated one failed. With NoRotate
					// this happens only for an odd heading; otherwise only for non-square sizes,
					// because a square rotates onto itself.
					if (!placement.IsValid() && (placementOptions.NoRotate ? placementOptions.InitialHeading % 2 != 0 : size.x != size.y))
					{
						// size is non-square and we have a choice for rotation
						RoomCoordinates orientedSize = size.SizeRotated;

						// Same three tests as the unrotated case, applied to the swapped width and
						// depth.
						if ((testOrigin.x + orientedSize.x <= currentSize.x && testOrigin.y + orientedSize.y <= currentSize.y))
						{
							if (placementOptions.NoObjectsCollisions || !occupationMap.IsAnyOccupied(testOrigin.x, testOrigin.y, orientedSize.x, orientedSize.y))
							{
								if (!unlockedCellsMap.IsAnyOccupied(testOrigin.x, testOrigin.y, orientedSize.x, orientedSize.y))
								{
									placement = new EquipmentPlacement(testOrigin, placementOptions.NoRotate ? placementOptions.InitialHeading : 1);
								}
							}
						}
					}

					// valid result?
					if (placement.IsValid())
					{
						// is it closest one to the starting point?
						float testDistance = RoomCoordinates.Distance(origin, placement.Position);
						// Stops at the first valid placement farther from the start than the best
						// one so far. Example: valid placements at distances 2.0 and then 2.2 stop
						// the loop and keep the 2.0 one. An equal distance does not stop it, and
						// the later placement replaces the earlier one.
						if (bestMatch.IsValid() && testDistance > bestMatchDistance)
							break;

						bestMatch = placement;
						bestMatchDistance = testDistance;
					}
				}
			}

			return bestMatch;
		}

		/// <summary>
		/// Returns the first fit found rather than the nearest. At each spiral point it tries four
		/// headings, starting from InitialHeading and wrapping modulo 4; heading 3 gives the order
		/// 3, 0, 1, 2. Every heading needs the piece inside the room, its wall strip on unlocked
		/// cells, and the line of cells just behind that strip to be fully locked or beyond the
		/// room edge.
		/// </summary>
		public EquipmentPlacement FindFreeSpaceOnWall(RoomCoordinates size,
													  RoomCoordinates wallSize,
													  RoomCoordinates wallSizeWithMargin,
													  FindPlacementOptions placementOptions,
													  bool occupiesFloorSpace)
		{
			if (!size.IsValidSize)
				return EquipmentPlacement.Invalid;

			// calculate margins and such
			int centerXPos = (wallSizeWithMargin.x - wallSize.x) / 2;
			// Headings 1 and 3 use the rotated sizes; headings 0 and 2 use the sizes as given.
			RoomCoordinates rotatedSize = size.SizeRotated;
			RoomCoordinates rotatedWallSize = wallSize.SizeRotated;
			RoomCoordinates rotatedWallSizeWithMargin = wallSizeWithMargin.SizeRotated;

			// search pattern

			RoomCoordinates origin = placementOptions.StartingSearchPosition.HasValue
				? new RoomCoordinates(
					Math.Max(0, Math.Min(currentSize.x - 1, placementOptions.StartingSearchPosition.Value.x)),
					Math.Max(0, Math.Min(currentSize.y - 1, placementOptions.StartingSearchPosition.Value.y)))
				: RoomCoordinates.Zero;

			int maxSpiralPoints = Math.Max(currentSize.x - origin.x, origin.x) * 2;
			int maxRadius = Math.Max(currentSize.y - origin.y, origin.y) * 2;

			foreach (MathHelpers.Spiral2DIterator.Result spiralResult in MathHelpers.Spiral2DIterator.Iterate(maxSpiralPoints, maxRadius))
			{
				RoomCoordinates point = new RoomCoordinates(spiralResult.x + origin.x,
					spiralResult.y + origin.y);

				if (point.IsValid)
				{
					for (int i = 0; i < 4; ++i)
					{
						int testRotation = (placementOptions.InitialHeading + i) % 4;

						switch (testRotation)
						{
							// The wall strip lies at point.y, and the row at point.y - 1 must be
							// fully locked unless point.y is 0.
							case 0:
								{ // top-wall
									if (point.x + size.x <= currentSize.x && point.y + size.y <= currentSize.y &&
										(placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(point.x - centerXPos, point.y, wallSizeWithMargin.x, wallSizeWithMargin.y)) &&
										(placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(point.x, point.y, size.x, size.y)) &&
										!unlockedCellsMap.IsAnyOccupied(point.x, point.y, wallSize.x, wallSize.y) &&
										(point.y == 0 || unlockedCellsMap.IsAllOccupied(point.x, point.y - 1, wallSize.x, 1)))
									{
										return new EquipmentPlacement(point.x, point.y, testRotation);
									}
									break;
								}

							// The rotated strip lies at point.x, and the column at point.x - 1
							// must be fully locked unless point.x is 0.
							case 1:
								{ // right-wall
									if (point.x + rotatedSize.x <= currentSize.x && point.y + rotatedSize.y <= currentSize.y &&
										(placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(point.x, point.y - centerXPos, rotatedWallSizeWithMargin.x, rotatedWallSizeWithMargin.y)) &&
										(placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(point.x, point.y, rotatedSize.x, rotatedSize.y)) &&
										!unlockedCellsMap.IsAnyOccupied(point.x, point.y, rotatedWallSize.x, rotatedWallSize.y) &&
										(point.x == 0 || unlockedCellsMap.IsAllOccupied(point.x - 1, point.y, 1, rotatedWallSize.y)))
									{
										return new EquipmentPlacement(point.x, point.y, testRotation);
									}
									break;
								}

							case 2:
								{ // bottom-wall
									// Moves the strip to the far y end of the footprint. Example:
									// size.y 3, wallSize.y 1 and point.y 4 give virtualY 6, so row
									// 7 must be fully locked or lie at or beyond the room depth.
									int virtualY = point.y + (size.y - wallSize.y);
									if (point.x + size.x <= currentSize.x && point.y + size.y <= currentSize.y &&
										(placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(point.x - centerXPos, point.y, wallSizeWithMargin.x, wallSizeWithMargin.y)) &&
										(placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(point.x, point.y, size.x, size.y)) &&
										!unlockedCellsMap.IsAnyOccupied(point.x, virtualY, wallSize.x, wallSize.y) &&
										(virtualY + 1 >= currentSize.y || unlockedCellsMap.IsAllOccupied(point.x, virtualY + 1, wallSize.x, 1)))
									{
										return new EquipmentPlacement(point.x, point.y, testRotation);
									}
									break;
								}

							case 3:
								{ // left-wall
									// The x counterpart of virtualY: the rotated strip sits at the
									// far x end of the footprint, and the column after it is
									// checked.
									int virtualX = point.x + (rotatedSize.x - rotatedWallSize.x);

									if (point.x + rotatedSize.x <= currentSize.x && point.y + rotatedSize.y <= currentSize.y &&
										(placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(point.x, point.y - centerXPos, rotatedWallSizeWithMargin.x, rotatedWallSizeWithMargin.y)) &&
										(placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(point.x, point.y, rotatedSize.x, rotatedSize.y)) &&
										!unlockedCellsMap.IsAnyOccupied(virtualX, point.y, rotatedWallSize.x, rotatedWallSize.y) &&
										(virtualX + 1 >= currentSize.x || unlockedCellsMap.IsAllOccupied(virtualX + 1, point.y, 1, rotatedWallSize.y)))
									{
										return new EquipmentPlacement(point.x, point.y, testRotation);
									}
									break;
								}
						}
					}
				}
			}

			// Reached only after every spiral point and heading failed.
			return EquipmentPlacement.Invalid;
		}

		/// <summary>
		/// Does nothing when no grid was found.
		/// </summary>
		public void AnimateGrid(Color fromColor, Color toColor, float time)
		{
			drawGrid?.Animate(fromColor, toColor, time);
		}

		public void SetGridColor(Color color)
		{
			drawGrid?.SetColor(color);
		}

		/// <summary>
		/// Uses the first zone with the given name, mapping its 2D position onto the local x/z
		/// plane at height 0 and then into world space through this component's transform. A zone
		/// named like wholeRoom is matched first; otherwise wholeRoom gives the floor center, e.g.
		/// cellSize 1.5 in a 10x8 room gives local (7.5, 0, 6).
		/// </summary>
		public bool GetZoneCenter(string zoneName, out Vector3 position)
		{
			foreach (RoomZone zone in zones.Where(z => z.name == zoneName))
			{
				Vector3 localCenter = new Vector3(zone.position.x, 0, zone.position.y);
				position = transform.TransformPoint(localCenter);
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localCenter = new Vector3(coordsMapper.cellSize * currentSize.x * 0.5f, 0,
					coordsMapper.cellSize * currentSize.y * 0.5f);
				position = transform.TransformPoint(localCenter);
				return true;
			}

			position = new Vector3();
			return false;
		}

		/// <summary>
		/// Local-space version of GetZoneCenter; FirstOrDefault yields null when no zone matches,
		/// which falls through to the wholeRoom case.
		/// </summary>
		public bool GetZoneCenterLocal(string zoneName, out Vector3 position)
		{
			RoomZone zone = zones.FirstOrDefault(z => z.name == zoneName);

			if (zone != null)
			{
				Vector3 localCenter = new Vector3(zone.position.x, 0, zone.position.y);
				position = localCenter;
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localCenter = new Vector3(coordsMapper.cellSize * currentSize.x * 0.5f, 0,
					coordsMapper.cellSize * currentSize.y * 0.5f);
				position = localCenter;
				return true;
			}

			position = new Vector3();
			return false;
		}

		/// <summary>
		/// Picks one of the matching zones through Random() and takes a random point inside it. For
		/// wholeRoom the point is drawn uniformly over the current floor area at height 0.
		/// </summary>
		public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
		{
			RoomZone[] foundZones = zones.Where(z => z.name == zoneName).ToArray();
			if (foundZones.Length > 0)
			{
				RoomZone zone = foundZones.Random();
				Vector3 localPoint = zone.GenerateRandomPointInsideZone();
				position = transform.TransformPoint(localPoint);
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localPoint = new Vector3(
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.x),
					0,
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.y));
				position = transform.TransformPoint(localPoint);
				return true;
			}

			position = new Vector3();
			return false;
		}

		/// <summary>
		/// UnityEngine.Random.Range with int arguments excludes its upper bound, so the index is
		/// always a valid index into the matches.
		/// </summary>
		public bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
		{
			RoomZone[] foundZones = zones.Where(z => z.name == zoneName).ToArray();
			int foundZonesCount = foundZones.Length;
			if (foundZonesCount > 0)
			{
				RoomZone zone = foundZonesCount > 1 ? foundZones.ElementAt(UnityEngine.Random.Range(0, foundZonesCount)) : foundZones.First();
				Vector3 localPoint = zone.GenerateRandomPointInsideZone();
				localPosition = localPoint;
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localPoint = new Vector3(
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.x),
					0,
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.y));
				localPosition = localPoint;
				return true;
			}

			localPosition = new Vector3();
			return false;
		}

		/// <summary>
		/// Rotation is about the vertical axis: a zone supplies its own angle, while wholeRoom gets
		/// a random angle from 0 up to just under 360 degrees.
		/// </summary>
		public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
		{
			RoomZone[] foundZones = zones.Where(z => z.name == zoneName).ToArray();
			int foundZonesCount = foundZones.Length;
			if (foundZonesCount > 0)
			{
				RoomZone zone = foundZonesCount > 1 ? foundZones.ElementAt(UnityEngine.Random.Range(0, foundZonesCount)) : foundZones.First();
				float zoneRotationAngle;
				Vector3 localPoint = zone.GenerateRandomPointInsideZone(out zoneRotationAngle);
				rotation = Quaternion.AngleAxis(zoneRotationAngle, Vector3.up);
				position = transform.TransformPoint(localPoint);
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localPoint = new Vector3(
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.x),
					0,
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.y));

				position = transform.TransformPoint(localPoint);
				rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f - Mathf.Epsilon), Vector3.up);

				return true;
			}

			position = new Vector3();
			rotation = new Quaternion();
			return false;
		}

		/// <summary>
		/// Same selection and rotation as the world-space overload, but the point stays in this
		/// transform's local space.
		/// </summary>
		public bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
		{
			RoomZone[] foundZones = zones.Where(z => z.name == zoneName).ToArray();

			int foundZonesCount = foundZones.Length;
			if (foundZonesCount > 0)
			{
				RoomZone zone = foundZonesCount > 1 ? foundZones.ElementAt(UnityEngine.Random.Range(0, foundZonesCount)) : foundZones.First();
				Vector3 localPosition2 = zone.GenerateRandomPointInsideZone(out var zoneRotationAngle);
				localPosition = localPosition2;
				rotation = Quaternion.AngleAxis(zoneRotationAngle, Vector3.up);
				return true;
			}

			if (zoneName == RoomZone.wholeRoom)
			{
				Vector3 localPoint = new Vector3(
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.x),
					0,
					UnityEngine.Random.Range(0.0f, coordsMapper.cellSize * currentSize.y));

				localPosition = localPoint;
				rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f - Mathf.Epsilon), Vector3.up);

				return true;
			}

			localPosition = new Vector3();
			rotation = new Quaternion();
			return false;
		}


		/// <summary>
		/// Only SetCurrentSize calls this, so the grid matches the current size only after a size
		/// change.
		/// </summary>
		private void UpdateGrid()
		{
			if (drawGrid != null)
			{
				drawGrid.SetSize(currentSize.x, currentSize.y, coordsMapper.cellSize);
			}
		}

		/// <summary>
		/// Checks only the zones array, so the wholeRoom name returns false here even though the
		/// zone methods accept it.
		/// </summary>
		public bool HasZone(string destinationZoneName)
		{
			return zones.Any(zone => zone.name == destinationZoneName);
		}
	}
}
