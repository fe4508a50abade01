/*
 * Builds and paints the outer walls of a block-grid room. BuildWalls turns the blocks' unlocked
 * flags into a grid, asks BorderBuilder for its border sectors and compares them with the previous
 * set. Borders that vanished lose their WallPart. New borders get a prefab instance whose
 * WallSector children join Sectors and are painted from the block's data. Paint, Select, Revert
 * and Commit work on those sectors with a staged undo list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalraLio.Utils;
using DG.Tweening;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Selections;
using GalraLio.Shared.Utils;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class OuterWallsBuilder : IOuterWallsBuilder
    {
        private readonly Canvas uiCanvas;
        private WallSelectionBorder selection;
        /// <summary>
        /// Border sectors from the previous BuildWalls, used to work out which walls to add and
        /// which to remove.
        /// </summary>
        private List<BorderSector> allBorders = new List<BorderSector>();
        private readonly List<WallPart> walls = new List<WallPart>();
        public List<WallSector> Sectors { get; } = new List<WallSector>();
        public WallPrefab[] Prefabs { get; set; }
        public BorderSectorInfo[] ForbiddenSectors { get; set; }
        public PresetWallSector[] Presets { get; set; }
        public WallSector SelectedSector { get; private set; }
        private readonly List<WallPaintStep> stage = new List<WallPaintStep>();
        private GameObject wallsParent;

        public OuterWallsBuilder(Canvas uiCanvas)
        {
            this.uiCanvas = uiCanvas;
        }

        /// <summary>
        /// An identical sprite returns before staging; otherwise the old sprite is recorded before
        /// it is overwritten, so the step can restore it.
        /// </summary>
        public void Paint(WallSector sector, Identifiable<Sprite> sprite, bool animate, bool addToStage)
        {
            if (sector.Sprite == sprite.Thing)
            {
                return;
            }

            if (addToStage)
            {
                stage.Add(new WallPaintStep(sector, sector.Sprite, sprite));
            }

            sector.Sprite = sprite.Thing;

            if (animate)
            {
                sector.transform.DOPunchScale(sector.transform.localScale * 0.1f, 0.35f, 1, 1f).SetEase(Ease.OutExpo);
            }
        }

        public void Select(WallSector sector)
        {
            // Searched once on the canvas, including inactive children, so a hidden border is
            // still found.
            if (selection == null)
            {
                selection = uiCanvas.GetComponentInChildren<WallSelectionBorder>(true);
            }

            if (sector == null)
            {
                selection.IsVisible = false;

                return;
            }

            if (!selection.IsVisible)
            {
                selection.IsVisible = true;
            }

            selection.transform.position = sector.transform.position;
            selection.transform.rotation = sector.transform.rotation;
            SelectedSector = sector;
        }

        public void Deselect()
        {
            Select(null);
        }

        public void Revert()
        {
            // Newest step first, with addToStage false so undoing records nothing; steps whose
            // previous sprite was null are skipped.
            foreach (var step in Enumerable.Reverse(stage).Where(step => step.From != null))
            {
                Paint(step.Sector, new Identifiable<Sprite>(step.From), false, false);
            }

            stage.Clear();
        }

        public List<WallPaintStep> Commit()
        {
            // Returns a copy and clears the stage, which puts committed changes out of Revert's
            // reach.
            var result = stage.ToList();

            stage.Clear();

            return result;
        }

        public void BuildWalls(Transform root, List<BlockRuntimeData> blocks, bool animate)
        {
            wallsParent = new GameObject("Walls");
            wallsParent.transform.SetParent(root, false);

            // The room size comes from the first block, so blocks must be non-empty, and every
            // coordinate in the grid needs a block or First throws.
            var roomsize = blocks.First().RoomConductor.RoomSetupDataInfo.maxSizeInBlocks;
            var grid = new bool[roomsize.x, roomsize.y];

            for (var x = 0; x < roomsize.x; x++)
            {
                for (var y = 0; y < roomsize.y; y++)
                {
                    grid[x, y] = blocks.First(data => data.blockCoords == new RoomCoordinates(x, y)).unlocked;
                }
            }

            var newBorders = new BorderBuilder().Create(grid);
            // Borders in the old set but not in the new one are removed, and the reverse set is
            // built below; unchanged borders keep their walls.
            var borderDiff = allBorders.Where(sector => !newBorders.Contains(sector)).ToList();

            RemoveWalls(borderDiff, animate);

            var bordersToBuild = newBorders.Where(sector => !allBorders.Contains(sector)).ToList();

            foreach (var block in blocks)
            {
                BuildWallsInSector(block, bordersToBuild, animate);
            }

            // Kept for the next call, while wallsParent is replaced on each call.
            allBorders = newBorders;
        }

        public void BuildWallsInSector(BlockRuntimeData block, List<BorderSector> wallsToAdd, bool animate)
        {
            // Only the new borders positioned at this block, compared by EqualTo against its
            // coordinates.
            var bordersInSector = wallsToAdd.Where(sector => sector.Position.EqualTo(block.blockCoords)).ToList();

            foreach (var sector in bordersInSector)
            {
                var prefab = Prefabs.FirstOrDefault(wallPrefab => wallPrefab.border == sector.Type).prefab;

                if (prefab == null || ForbiddenSectors.Any(info => info.EqualsTo(sector)))
                {
                    continue;
                }

                var wall = UnityEngine.Object.Instantiate(prefab);
                wall.name = $"({block.blockCoords}) {sector.Type} ({sector.Rotation})";
                wall.gameObject.SetNoSaveFlags(true);
                wall.transform.SetParent(wallsParent.transform, false);
                // Rotation value times 90 degrees around the up axis; a value of 3 gives 270.
                wall.transform.localRotation = Quaternion.AngleAxis((int) sector.Rotation * 90 % 360, Vector3.up);
                wall.transform.localPosition = block.LocalPos;
                wall.Sector = sector;

                walls.Add(wall);

                if (animate)
                {
                    // From(true) starts the wall one unit lower and raises it into place.
                    wall.transform.DOMoveY(-1, duration: 0.3f).From(true).SetEase(Ease.OutSine);
                }

                var wallSectors = wall.GetComponentsInChildren<WallSector>();

                foreach (var wallSector in wallSectors)
                {
                    // Each child sector takes its Id from the border, and the block's sprite for
                    // it is applied without staging, so Revert cannot undo it.
                    wallSector.InitWith(sector);
                    Sectors.Add(wallSector);

                    if (block.Block != null)
                    {
                        var sprite = block.Block.GetWallSprite(wallSector);

                        if (sprite != null)
                        {
                            Paint(wallSector, new Identifiable<Sprite>(sprite), animate, false);
                        }
                    }
                }

                if (sector.Type == BorderType.Full)
                {
                    // The seed comes from the block and rotation, so block (2,5) with rotation 1
                    // gives 2051 and the same wall always gets the same result; this reseeds
                    // Unity's global random state.
                    UnityEngine.Random.InitState(block.blockCoords.x * 1000 + block.blockCoords.y * 10 + (int) sector.Rotation);

                    // About one full wall in four hides its child named Window.
                    if (UnityEngine.Random.value < 0.25f)
                    {
                        wall.transform.FindDeepChild("Window")?.gameObject.SetActive(false);
                    }
                }
            }

            if (block.Block == null)
            {
                return;
            }

            // Preset sectors whose Id names this block are painted from the block's data, also
            // without staging.
            var presetsInSector = Presets.Where(sector => sector.Id.RoomBlock == block.blockCoords);

            foreach (var preset in presetsInSector)
            {
                var spriteItem = block.Block.GetWallSprite(preset);
                Paint(preset, new Identifiable<Sprite>(spriteItem), animate, false);
            }
        }

        /// <summary>
        /// Matches each vanished border to its WallPart, then drops the part from walls and its
        /// WallSector children from Sectors.
        /// </summary>
        private void RemoveWalls(List<BorderSector> wallsToRemove, bool animate)
        {
            foreach (var sector in wallsToRemove)
            {
                // Borders skipped at build time have no WallPart and are passed over.
                var wall = walls.FirstOrDefault(part => part.Sector == sector);

                if (wall == null)
                {
                    continue;
                }

                walls.Remove(wall);

                if (animate)
                {
                    // An animated removal sinks the wall one unit over 0.9 seconds and destroys it
                    // on completion; otherwise the wall is destroyed directly.
                    wall.transform.DOMoveY(-1f, 0.9f).SetRelative().OnComplete(() => UnityEngine.Object.Destroy(wall.gameObject));
                }
                else
                {
                    UnityEngine.Object.Destroy(wall.gameObject);
                }

                // The children can still be read here because Destroy takes effect at the end of
                // the frame.
                var sectors = wall.GetComponentsInChildren<WallSector>();

                foreach (var wallSector in sectors)
                {
                    Sectors.Remove(wallSector);
                }
            }
        }
    }

    public class WallPaintStep
    {
        public readonly WallSector Sector;
        public readonly Sprite From;
        public readonly Identifiable<Sprite> To;

        public WallPaintStep(WallSector sector, Sprite from, Identifiable<Sprite> to)
        {
            Sector = sector;
            From = from;
            To = to;
        }
    }
}
