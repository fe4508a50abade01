using System;
using GalraLio.MyGym.Data.Person;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// One icon per sportsman type, in SportsmanType order: items is indexed by the type's value.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/Sportsmen Icons", fileName = "SportsmenIconsList")]
    public class SportsmenIconsList : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public SportsmanType type;
            public Sprite sprite;
        }

        public Item[] items;

        public Sprite GetSportsmanIcon(SportsmanType type) => items[(int) type].sprite;
    }
}
