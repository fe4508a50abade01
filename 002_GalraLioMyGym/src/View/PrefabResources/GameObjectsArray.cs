using UnityEngine;

namespace GalraLio.MyGym.View.PrefabResources
{
    /// <summary>
    /// Scene objects listed on an object in an editor-set order (the rooms under the rooms root,
    /// the planks of the lane quest board).
    /// </summary>
    public class GameObjectsArray : MonoBehaviour
    {
        public GameObject[] array = new GameObject[0];
    }
}
