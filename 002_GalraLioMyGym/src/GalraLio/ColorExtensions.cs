using UnityEngine;

namespace GalraLio
{
    public static class ColorExtensions
    {
        /// <summary>The colour as "#RRGGBB", as rich-text color tags take it.</summary>
        public static string ToRGBHex(this Color color)
        {
            return "#" + ColorUtility.ToHtmlStringRGB(color);
        }
    }
}
