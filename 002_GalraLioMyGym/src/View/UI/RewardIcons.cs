/*
 * An asset that maps each reward type to an icon sprite and a material, looked up by type at
 * runtime.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/Rewards", fileName = "RewardIcons")]
    public class RewardIcons : ScriptableObject
    {
        /// <summary>
        /// First returns the earliest matching entry and throws InvalidOperationException when no
        /// entry has the type.
        /// </summary>
        public Sprite IconByType(RewardType type) => Icons.First(icon => icon.Type == type).Icon;
        public Material MaterialByType(RewardType type) => Icons.First(icon => icon.Type == type).Material;

        [ReorderableList]
        public List<TypedIcon> Icons;

        [System.Serializable]
        public class TypedIcon 
        {
            public RewardType Type;
            public Sprite Icon;
            public Material Material;
        }
        
        
    }
}
