using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.Utils
{
    /// <summary>
    /// Turns about the vertical axis used to orient room parts.
    /// </summary>
    public static class Rotation
    {
        /// <summary>The four quarter turns: 0, 90, 180 and 270 degrees.</summary>
        public static readonly Quaternion[] Angles =
        {
            Quaternion.AngleAxis(0f, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up),
            Quaternion.AngleAxis(270f, Vector3.up),
        };

        /// <summary>
        /// The turn that points an object at the given side: the sides follow each other in
        /// 45 degree steps from North (no turn) round to NorthWest.
        /// </summary>
        public static Quaternion FromSide(BlockSide side)
        {
            return Quaternion.AngleAxis((int) side * 45f, Vector3.up);
        }
    }
}
