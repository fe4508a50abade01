/*
 * A ScriptableObject asset holding a reorderable inspector list that pairs each storable id string
 * with the prefab GameObject to use for it.
 */
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Presentation
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: JuiceDrinkPrefab")]
    public class JuiceBarDrinkPrefabs : ScriptableObject
    {
        [ReorderableList]
        public JuiceDrinkPrefab[] array;

        [System.Serializable]
        public struct JuiceDrinkPrefab
        {
            public string storable_id;
            public GameObject prefab;
        }
    }
}
