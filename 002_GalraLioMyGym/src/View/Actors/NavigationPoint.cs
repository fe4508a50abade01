using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A point a character moves to (to use or leave equipment), with the facing it takes there
    /// and how long the move and the turn take.
    /// </summary>
    public struct NavigationPoint
    {
        public Vector3 position;
        public Quaternion rotation;
        public float movementTime;
        public float rotationTime;

        public NavigationPoint(Vector3 position, Quaternion rotation, float movementTime, float rotationTime)
        {
            this.position = position;
            this.rotation = rotation;
            this.movementTime = movementTime;
            this.rotationTime = rotationTime;
        }

        public IEnumerator InterpolateTo(GameObject gameObject)
        {
            return InterpolateTo(gameObject, movementTime, rotationTime);
        }

        /// <summary>
        /// Coroutine moving and turning the object from where it is to this point, one step per
        /// frame; a time of zero or less jumps at once.
        /// </summary>
        public IEnumerator InterpolateTo(GameObject gameObject, float movementTime, float rotationTime)
        {
            var transform = gameObject.transform;
            var startPosition = transform.position;
            var startRotation = transform.rotation;
            var targetPosition = position;
            var targetRotation = rotation;
            float elapsed = 0f;
            while (elapsed < movementTime || elapsed < rotationTime)
            {
                elapsed += Time.deltaTime;
                transform.position = movementTime > 0f
                    ? Vector3.Lerp(startPosition, targetPosition, elapsed / movementTime) : targetPosition;
                transform.rotation = rotationTime > 0f
                    ? Quaternion.Slerp(startRotation, targetRotation, elapsed / rotationTime) : targetRotation;
                yield return null;
            }
            transform.position = targetPosition;
            transform.rotation = targetRotation;
        }
    }
}
