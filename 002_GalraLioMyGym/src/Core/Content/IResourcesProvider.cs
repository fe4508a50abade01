using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Content
{
    /// <summary>
    /// Icons and room sprites by id, loaded on demand and cached until DropCache.
    /// </summary>
    public interface IResourcesProvider
    {
        Sprite GetEquipmentIcon(string locNameId);
        Sprite GetStorableIcon(string id);
        bool FloorExists(int id);
        bool WallExists(int id);
        Task<Sprite> GetFloorSpriteAsync(int id);
        Task<Sprite> GetWallSpriteAsync(int id);
        void DropCache();
    }
}
