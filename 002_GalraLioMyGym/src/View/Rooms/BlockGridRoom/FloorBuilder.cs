/*
 * Paints floor tiles for a room onto a world-space canvas and keeps an undoable record of each
 * paint. FloorBuilder owns the floor root and the staged FloorPaintStep list. It hands the tile
 * objects to the FloorBuilderMode chosen by Mode, and Instant is the only one implemented. Reset
 * must run before painting, because it creates FloorParent and the mode's own parent. Commit hands
 * the staged steps to the caller, while Revert repaints the previous sprites newest-first; both
 * clear the stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Selections;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class FloorBuilder : IFloorBuilder
    {
        public RoomConductor Conductor { get; }
        public RectTransform FloorParent { get; private set; }
        public Transform RoomOrigin { get; }
        private readonly Canvas floorCanvas;
        /// <summary>
        /// Starts as InvalidPosition; passing InvalidPosition to Select later hides the border
        /// without changing this value.
        /// </summary>
        public RoomCoordinates SelectedTile { get; private set; } = RoomCoordinates.InvalidPosition;
        private FloorSelectionBorder selection;
        private FloorBuilderMode currentMode;
        private readonly List<FloorPaintStep> stage = new List<FloorPaintStep>();

        public FloorBuilder(Canvas floorCanvas, RoomConductor conductor, Transform origin)
        {
            this.floorCanvas = floorCanvas;
            Conductor = conductor;
            RoomOrigin = origin;
            // Setting Mode builds the Instant mode here, but its tile parent is only created by a
            // later Reset.
            Mode = FloorBuilderModeType.Instant;
        }

        public FloorBuilderModeType Mode
        {
            get { return currentMode.Type; }
            set { currentMode = FloorBuilderMode.Create(this, value); }
        }

        public void Reset()
        {
            // The floor root is named after the room type, so an earlier root for that type is
            // found and destroyed at once before a fresh one is made.
            var previousFloor = floorCanvas.transform.Find(Conductor.RoomSetupDataInfo.roomType.ToString());

            if (previousFloor != null)
            {
                UnityEngine.Object.DestroyImmediate(previousFloor.gameObject);
            }

            FloorParent = new GameObject(Conductor.RoomSetupDataInfo.roomType.ToString(), typeof(RectTransform))
                .GetComponent<RectTransform>();

            FloorParent.SetParent(floorCanvas.transform, false);
            // As the first sibling under the canvas, it is drawn before the canvas's other
            // children, so they appear over it.
            FloorParent.transform.SetAsFirstSibling();

            FloorParent.gameObject.layer = LayerMask.NameToLayer("WorldFloor");

            currentMode.Reset();
        }

        public void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate = false)
        {
            PaintTile(coordinates, floor, animate, true);
        }

        private void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate,
                               bool addToStage)
        {
            // The previous sprite is read before painting because it becomes the step's From
            // value; repainting with the same sprite returns early and records nothing.
            var previousPainting = currentMode.GetTileSprite(coordinates);

            if (previousPainting != null && previousPainting == floor.Thing)
            {
                return;
            }

            currentMode.PaintTile(coordinates, floor.Thing, animate);

            if (addToStage)
            {
                // Revert passes false here so that replaying steps does not stage new ones.
                stage.Add(new FloorPaintStep(coordinates, previousPainting, floor));
            }
        }

        public void Select(RoomCoordinates tile)
        {
            // Searched once, including inactive children, so a hidden border is still found.
            if (selection == null)
            {
                selection = floorCanvas.GetComponentInChildren<FloorSelectionBorder>(true);
            }

            if (tile == RoomCoordinates.InvalidPosition)
            {
                selection.IsVisible = false;

                return;
            }

            if (!selection.IsVisible)
            {
                selection.IsVisible = true;
            }

            selection.transform.position = RoomCoordinatesToWorldPosition(tile);
            SelectedTile = tile;
        }

        public List<FloorPaintStep> Commit()
        {
            // A copy is returned so that clearing the stage leaves the caller's list intact;
            // committed steps can no longer be reverted.
            var result = stage.ToList();

            stage.Clear();

            return result;
        }

        public void Revert()
        {
            // Walking newest first restores the earliest sprite: a tile painted A to B, then B to
            // C, goes back through B to A. Steps with a null previous sprite are not replayed.
            foreach (var step in Enumerable.Reverse(stage).Where(step => step.From != null))
            {
                PaintTile(step.Coordinates, new Identifiable<Sprite>(step.From), false, false);
            }

            stage.Clear();
        }

        public Vector3 RoomCoordinatesToWorldPosition(RoomCoordinates coordinates)
        {
            var cellSize = Conductor.coordsMapper.cellSize;
            // Cells per floor tile: blockSize 4 and FloorTilesCount 2 give 2.
            var tileBlockSizeProportion = Conductor.RoomSetupDataInfo.blockSize / Conductor.RoomSetupDataInfo.FloorTilesCount;

            // x is built negated and flipped back below, giving the local point (p*x*cell + cell,
            // 0.00005, p*y*cell + cell). With p 2, cellSize 1 and tile (3,1) this is (7, 0.00005,
            // 3).
            float x = -tileBlockSizeProportion * coordinates.x * cellSize - cellSize;
            float z = tileBlockSizeProportion * coordinates.y * cellSize + cellSize;

            return RoomOrigin.TransformPoint(new Vector3(-x, 0.00005f, z));
        }
    }

    /// <summary>
    /// One undoable floor change: the tile, the sprite it had before (null if none) and the sprite
    /// it received.
    /// </summary>
    public class FloorPaintStep
    {
        public readonly RoomCoordinates Coordinates;
        public readonly Sprite From;
        public readonly Identifiable<Sprite> To;

        public FloorPaintStep(RoomCoordinates coordinates, Sprite from, Identifiable<Sprite> to)
        {
            Coordinates = coordinates;
            From = from;
            To = to;
        }
    }

    /// <summary>
    /// Strategy that creates and updates tile objects. FloorBuilder calls its Reset after building
    /// FloorParent and sends every paint and every sprite lookup here.
    /// </summary>
    public abstract class FloorBuilderMode
    {
        protected FloorBuilder Builder;

        public abstract FloorBuilderModeType Type { get; }
        public abstract void Reset();
        public abstract void PaintTile(RoomCoordinates coordinates, Sprite floor, bool animate);
        public abstract Sprite GetTileSprite(RoomCoordinates coordinates);

        protected FloorBuilderMode(FloorBuilder builder)
        {
            Builder = builder;
        }

        public static FloorBuilderMode Create(FloorBuilder builder, FloorBuilderModeType type)
        {
            // Only Instant has an implementation; any other type yields null.
            switch (type)
            {
                case FloorBuilderModeType.Instant:
                    return new InstantFloorBuilderMode(builder);
                default:
                    return default(FloorBuilderMode);
            }
        }
    }

    public class InstantFloorBuilderMode : FloorBuilderMode
    {
        private RectTransform parent;
        private string layerName = "WorldFloor";
        private string parentName = "Instant";

        private IDictionary<RoomCoordinates, Image> tiles = new Dictionary<RoomCoordinates, Image>();

        public InstantFloorBuilderMode(FloorBuilder builder) : base(builder) { }

        public override FloorBuilderModeType Type { get { return FloorBuilderModeType.Instant; } }

        public override void Reset()
        {
            // Reuses an existing child named Instant under the floor root, and otherwise creates
            // one on the world floor layer.
            parent = Builder.FloorParent.Find(parentName)?.GetComponent<RectTransform>();

            if (parent == null)
            {
                parent = new GameObject(parentName, typeof(RectTransform)).GetComponent<RectTransform>();
                parent.transform.SetParent(Builder.FloorParent, false);
                parent.gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }

        public override void PaintTile(RoomCoordinates coordinates, Sprite floor, bool animate)
        {
            var tile = GetOrCreateTile(coordinates);

            if (tile.sprite == floor)
            {
                return;
            }

            tile.sprite = floor;

            // A punch starts only when no tween is running on the tile. The tile becomes the last
            // sibling so it draws above its neighbours while it scales.
            if (animate && !DOTween.IsTweening(tile.transform))
            {
                tile.transform.SetAsLastSibling();
                tile.transform.DOPunchScale(tile.transform.localScale * 0.2f, 0.35f, 1, 1f).SetEase(Ease.OutExpo);
            }
        }

        private Image GetOrCreateTile(RoomCoordinates coordinates)
        {
            if (tiles.ContainsKey(coordinates))
            {
                return tiles[coordinates];
            }

            // New tiles get a p-by-p rect scaled by cellSize, are placed under the mode's parent,
            // which needs Reset first, and are cached for reuse.
            var cellSize = Builder.Conductor.coordsMapper.cellSize;

            var tileGo = new GameObject($"#({coordinates.x}, {coordinates.y})",
                                        typeof(RectTransform), typeof(Image))
                         {
                             layer = LayerMask.NameToLayer(layerName)
                         };

            var tileRect = tileGo.GetComponent<RectTransform>();
            var tileBlockSizeProportion = Builder.Conductor.RoomSetupDataInfo.blockSize / Builder.Conductor
                .RoomSetupDataInfo.FloorTilesCount;
            tileRect.sizeDelta = Vector2.one * tileBlockSizeProportion;

            var tileImage = tileGo.GetComponent<Image>();

            tileGo.transform.SetParent(parent.transform, false);
            tileGo.transform.localScale = Vector3.one * cellSize;
            tileGo.transform.position = Builder.RoomCoordinatesToWorldPosition(coordinates);

            tiles[coordinates] = tileImage;

            return tileImage;
        }

        public override Sprite GetTileSprite(RoomCoordinates coordinates)
        {
            // Null for coordinates never painted, which FloorBuilder records as having no previous
            // sprite.
            return tiles.ContainsKey(coordinates) ? tiles[coordinates].sprite : default(Sprite);
        }
    }
}
