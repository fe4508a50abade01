using System;
using UnityEngine;

namespace InspectorHelpers
{
    /// <summary>
    /// Edits a Vector2 field as a range slider: x is the lower and y the upper end, both kept
    /// within [min, max].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinMaxSliderAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public MinMaxSliderAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
