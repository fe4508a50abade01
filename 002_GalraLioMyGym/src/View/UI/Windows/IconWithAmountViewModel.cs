/*
 * Abstract base for a row that shows an icon next to formatted amount text.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public abstract class IconWithAmountViewModel
    {
        public abstract Sprite Icon { get; }
        public abstract string Amount { get; }
    }
    
}
