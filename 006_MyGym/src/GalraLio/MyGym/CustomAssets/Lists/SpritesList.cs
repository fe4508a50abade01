using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Sprites in an editor-set order; users index array by an enum or id, so the order matters.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/Sprites", fileName = "SpritesList")]
    public class SpritesList : ScriptableObject
    {
        public Sprite[] array;
    }
}
