/*
 * Picks a prefab for an index. The index is multiplied by multiplier and reduced by modulus when
 * each is positive, then shifted and wrapped by the array length. For example, 3 prefabs,
 * multiplier 7, modulus 5, shift 1 and index 4 give 28, then 3, then prefabs[1].
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    [Serializable]
    public struct PrefabWithVariations
    {
        public GameObject[] prefabs;
        public int multiplier;
        public int modulus;
        public int shift;

        public GameObject GetVariation(int inputIndex)
        {
            if (prefabs == null || prefabs.Length == 0)
            {
                return null;
            }

            if (multiplier > 0)
            {
                inputIndex *= multiplier;
            }

            if (modulus > 0)
            {
                inputIndex %= modulus;
            }

            return prefabs[(inputIndex + shift) % prefabs.Length];
        }
    }
}
