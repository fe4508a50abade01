/*
 * One block of a grid room: floor tile ids in a row-major array of width times height, a default
 * wall id and per-sector wall id overrides, plus the sprites loaded for them. A block is built
 * fresh or from a RoomBlockSave, and Serialize returns the same id array and map. The sprite
 * getters only return loaded sprites after PrepareResources has run. The paint methods change ids
 * only, so new sprites appear after the next PrepareResources.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    public class RoomBlock
    {
        private int[] floorIds;

        public RoomCoordinates Coordinates { get; private set; }

        private RoomCoordinates sizeInCells;

        private Sprite[] floorSprites;
        private Sprite defaultWallSprite;
        private int defaultWallId;
        private IDictionary<int, int> wallIds;
        private IDictionary<int, Sprite> wallSprites;

        /// <summary>
        /// The save holds references to this block's own floor array and wall map, not copies of
        /// them.
        /// </summary>
        public RoomBlockSave Serialize()
        {
            return new RoomBlockSave()
            { coordinates = Coordinates, defaultWall = defaultWallId, floorTiles = floorIds, walls = wallIds };
        }

        /// <summary>
        /// A fresh block has every floor id and the default wall id at 0, and no wall overrides.
        /// </summary>
        public RoomBlock(RoomCoordinates coordinates, RoomCoordinates sizeInCells) : this(coordinates, sizeInCells, null)
        {
            wallSprites = new Dictionary<int, Sprite>();
            wallIds = new Dictionary<int, int>();
        }

        /// <summary>
        /// A save without walls gets an empty map so that PaintWall can write into it. A null floor
        /// array is replaced by a zeroed one in the shared constructor.
        /// </summary>
        public RoomBlock(RoomBlockSave save, RoomCoordinates sizeInCells) : this(save.coordinates, sizeInCells, save.floorTiles)
        {
            Coordinates = save.coordinates;
            defaultWallId = save.defaultWall;
            wallIds = save.walls ?? new Dictionary<int, int>();
            wallSprites = new Dictionary<int, Sprite>();
        }

        private RoomBlock(RoomCoordinates coordinates, RoomCoordinates sizeInCells, int[] floorTiles)
        {
            Coordinates = coordinates;
            this.sizeInCells = sizeInCells;

            floorIds = floorTiles;
            
            if(floorTiles == null)
            {
                // Length is width times height, so a 4x3 block gets 12 tiles.
                floorIds = new int[sizeInCells.x * sizeInCells.y];
            }
        }
        
        /// <summary>
        /// Loads each sprite by awaiting the requests one after another. The floor sprite array is
        /// created on first need and is indexed like floorIds.
        /// </summary>
        public async Task PrepareResources(IResourcesProvider resourcesProvider)
        {
            if (floorIds != null)
            {
                CheckFloorSprites();

                for (int i = 0; i < floorIds.Length; i++)
                {
                    floorSprites[i] = await resourcesProvider.GetFloorSpriteAsync(floorIds[i]);
                }
            }

            defaultWallSprite = await resourcesProvider.GetWallSpriteAsync(defaultWallId);

            if (wallIds != null)
            {
                foreach (var wall in wallIds)
                {
                    // Stored under the sector key, replacing any sprite loaded earlier for that
                    // key.
                    wallSprites[wall.Key] = await resourcesProvider.GetWallSpriteAsync(wall.Value);
                }
            }
        }

        /// <summary>
        /// A sector with no override, or whose override loaded as null, uses the default wall
        /// sprite.
        /// </summary>
        public Sprite GetWallSprite(WallSector wall)
        {
            int sectorKey = wall.Id.SerializedValue();

            if (wallSprites.ContainsKey(sectorKey))
            {
                return wallSprites[sectorKey] ?? defaultWallSprite;
            }              

            return defaultWallSprite;
        }

        /// <summary>
        /// Only the id map changes. The cached sprite for the sector stays until resources are
        /// prepared again.
        /// </summary>
        public void PaintWall(GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls.WallSector wall, int toId)
        {
            int sectorKey = wall.Id.SerializedValue();

            wallIds.Remove(sectorKey);
            wallIds[sectorKey] = toId;
        }

        public void PaintFloor(RoomCoordinates coordsInBlock, int toId)
        {
            CheckFloorSprites();

            // The index is x + width * y. In a block 4 cells wide, cell (1, 2) is index 9.
            floorIds[coordsInBlock.x + sizeInCells.x * coordsInBlock.y] = toId;
        }

        private void CheckFloorSprites()
        {
            if (floorSprites == null)
            {
                floorSprites = new Sprite[floorIds.Length];
            }
        }

        /// <summary>
        /// Null until PrepareResources or PaintFloor has created the array. A cell's entry stays
        /// null until its sprite is loaded.
        /// </summary>
        public Sprite GetFloorSprite(RoomCoordinates coords)
        {
            return floorSprites?[coords.x + sizeInCells.x * coords.y];
        }
    }
}
