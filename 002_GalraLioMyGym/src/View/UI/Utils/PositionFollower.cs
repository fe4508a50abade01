/*
 * Exposes a write-only Position that moves this object's transform to the given world position.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class PositionFollower : MonoBehaviour {
        public Vector3 Position {
            set {
                transform.position = value;
            }
        }
    }
}
