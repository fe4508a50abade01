using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Prefabs in an editor-set order; users index array by an id, so the order matters.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/Game Objects", fileName = "GameObjectsList")]
    public class GameObjectsList : ScriptableObject
    {
        public GameObject[] array;
    }
}
