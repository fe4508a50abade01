/*
 * An asset that holds separate lists of big and small icons, keyed by exercise type.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/Stats", fileName = "StatsIcons")]
    public class StatsIcons : ScriptableObject
    {
        [ReorderableList]
        public List<TypedIcon> BigIcons;
        [ReorderableList]
        public List<TypedIcon> SmallIcons;
        
        /// <summary>
        /// Uses the big list unless big is false, then takes the first entry of that type; if the
        /// chosen list has no entry for the type, First throws.
        /// </summary>
        public Sprite GetStatIcon(ExerciseType type, bool big = true) => (big ? BigIcons : SmallIcons).First(icon => icon.Type == type).Icon;
        
        [System.Serializable]
        public class TypedIcon
        {
            public ExerciseType Type;
            public Sprite Icon;
        }
    }
}
