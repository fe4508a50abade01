using System;
using System.Collections.Generic;

namespace GalraLio
{
    public static class CollectionExtensions
    {
        /// <summary>A uniformly chosen element (engine random); the list must not be empty.</summary>
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Stable in-place sort by the elements' own order; cheap when the list is nearly sorted.
        /// </summary>
        public static void InsertionSort<T>(this List<T> list) where T : IComparable<T>
        {
            list.InsertionSort((left, right) => left.CompareTo(right));
        }

        /// <summary>Stable in-place sort by comparison; cheap when the list is nearly sorted.</summary>
        public static void InsertionSort<T>(this List<T> list, Comparison<T> comparison)
        {
            for (var i = 1; i < list.Count; i++)
            {
                var item = list[i];
                var j = i - 1;
                while (j >= 0 && comparison(list[j], item) > 0)
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = item;
            }
        }
    }
}
