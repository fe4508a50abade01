using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using UnityEngine;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Icons and room sprites from the build's Resources under Content/ (equipment icons by their
    /// name id, as PersonTrainer also loads them; storables, floors and walls by id). Each sprite
    /// is loaded once and kept until DropCache; a missing one is remembered as null.
    /// </summary>
    public class LocalResourcesProvider : IResourcesProvider
    {
        private const string EquipmentsPath = "Content/Equipments/";
        private const string StorablesPath = "Content/Storables/";
        private const string FloorsPath = "Content/Floors/";
        private const string WallsPath = "Content/Walls/";

        private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        public Sprite GetEquipmentIcon(string locNameId) => Load(EquipmentsPath + locNameId);

        public Sprite GetStorableIcon(string id) => Load(StorablesPath + id);

        public bool FloorExists(int id) => Load(FloorsPath + id) != null;

        public bool WallExists(int id) => Load(WallsPath + id) != null;

        public Task<Sprite> GetFloorSpriteAsync(int id) => Task.FromResult(Load(FloorsPath + id));

        public Task<Sprite> GetWallSpriteAsync(int id) => Task.FromResult(Load(WallsPath + id));

        public void DropCache()
        {
            cache.Clear();
        }

        private Sprite Load(string path)
        {
            if (!cache.TryGetValue(path, out var sprite))
            {
                sprite = Resources.Load<Sprite>(path);
                cache[path] = sprite;
            }
            return sprite;
        }
    }
}
