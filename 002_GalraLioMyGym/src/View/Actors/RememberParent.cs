using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Remembers the parent an object (such as a shared selection cursor) had when it woke up,
    /// so whoever borrowed it can put it back.
    /// </summary>
    public class RememberParent : MonoBehaviour
    {
        private Transform originalParent;

        private void Awake()
        {
            originalParent = transform.parent;
        }

        public void ResetParent()
        {
            transform.SetParent(originalParent, false);
        }
    }
}
