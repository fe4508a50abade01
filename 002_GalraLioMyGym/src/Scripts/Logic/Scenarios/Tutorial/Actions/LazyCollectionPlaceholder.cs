using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// Marks one slot of a lazily filled shop list; FetchNeededShopItemStep picks its goal among
    /// these by their position.
    /// </summary>
    public class LazyCollectionPlaceholder : MonoBehaviour
    {
    }
}
