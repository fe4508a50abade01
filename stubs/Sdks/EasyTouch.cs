// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the gesture record the game reads and the camera list
// it keeps; no touch input is read here.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 startPosition;
        public Vector2 position;
    }

    public class EasyTouch
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        public static void SetEnabled(bool enable) { }

        public static void AddCamera(Camera cam, bool guiCam = false)
        {
            if (!cameras.Contains(cam)) cameras.Add(cam);
        }

        public static void RemoveCamera(Camera cam) => cameras.Remove(cam);

        public static Camera GetCamera(int index = 0) => index >= 0 && index < cameras.Count ? cameras[index] : null;
    }
}
