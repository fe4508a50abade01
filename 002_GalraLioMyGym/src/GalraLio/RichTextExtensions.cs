using UnityEngine;

namespace GalraLio
{
    public static class RichTextExtensions
    {
        /// <summary>The text wrapped in a rich-text color tag of that colour.</summary>
        public static string SetColor(this string text, Color color)
        {
            return $"<color={color.ToRGBHex()}>{text}</color>";
        }
    }
}
