using System;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Rank achievement icons in an editor-set order; users index items directly.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/Rank Achievement Icons", fileName = "RankAchievementIconList")]
    public class RankAchievementIconList : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public string name;
            public Sprite sprite;
        }

        public Item[] items;
    }
}
