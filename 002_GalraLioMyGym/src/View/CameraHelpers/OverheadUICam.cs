/*
 * Publishes this object's Camera through a static field set in Awake.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class OverheadUICam : MonoBehaviour
    {
        public static Camera cam;

        void Awake()
        {
            cam = GetComponent<Camera>();
        }
    }
}
