using System;
using System.Linq;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Icons that texts show inline: each has the token that stands for it in a text (such as
    /// "@coins") and its sprite; and the icon of each exercise stat.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/Text Icons", fileName = "TextIconsLibrary")]
    public class TextIconsLibrary : ScriptableObject
    {
        [Serializable]
        public class Icon
        {
            public string text;
            public Sprite sprite;
        }

        [Serializable]
        public class StatIcon
        {
            public ExerciseType type;
            public Sprite sprite;
        }

        public Icon[] icons = new Icon[0];
        public StatIcon[] statIcons = new StatIcon[0];

        /// <summary>
        /// The index of the icon whose token the text starts with, -1 for none. The longest token
        /// wins, so "@coins" is not read as "@coin" followed by "s".
        /// </summary>
        public int GetIconIndex(string text)
        {
            var found = -1;
            for (var i = 0; i < icons.Length; i++)
            {
                var token = icons[i].text;
                if (!string.IsNullOrEmpty(token) && text.StartsWith(token, StringComparison.Ordinal)
                    && (found < 0 || token.Length > icons[found].text.Length))
                    found = i;
            }
            return found;
        }

        public Sprite GetIcon(int index) => icons[index].sprite;

        public int GetIconTextLength(int index) => icons[index].text.Length;

        /// <summary>The icon of the stat, null when the library has none for it.</summary>
        public Sprite GetStatIcon(ExerciseType type) => statIcons.FirstOrDefault(icon => icon.type == type)?.sprite;
    }
}
