/*
 * Computes a sideways offset that bends a straight row of items onto a circular arc of radius
 * RadiusPx.
 */
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
    public class CircularOffsetStrategy : OffsetStrategy
    {
        public float RadiusPx { get; set; }

        public override Vector3 GetOffsetAt(float myY)
        {
            var center = new Vector2(RadiusPx, -myY);
            // The angle is in radians. At myY 0 the offset is zero, and at |myY| of RadiusPx·π/2
            // or more, x reaches RadiusPx.
            var clampedRadius = Mathf.Clamp(myY / RadiusPx, -Mathf.PI / 2, Mathf.PI / 2);
            var x = -Mathf.Cos(clampedRadius) * RadiusPx;
            var y = Mathf.Sin(clampedRadius) * RadiusPx;

            return center + new Vector2(x, y);
        }
    }
}
