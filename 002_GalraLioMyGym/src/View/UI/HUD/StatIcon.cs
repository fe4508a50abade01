/*
 * Write-only properties forward a sprite and a visibility flag to the StatIcon child, and an
 * amount text and a visibility flag to the StatAmount child, through the generic view.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace


namespace GalraLio.MyGym.View.UI.HUD
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Stat Icon")]
    [DisallowMultipleComponent]
    public class StatIcon : UIGenericMonoBehaviour
    {
        public Sprite spriteStatIcon
        {
            set { genericView.SetSprite("StatIcon", value); }
        }

        public bool activeStatIcon
        {
            set { genericView.SetActive("StatIcon", value); }
        }

        public string txtStatAmount
        {
            set { genericView.SetText("StatAmount", value); }
        }

        public bool activeStatAmount
        {
            set { genericView.SetActive("StatAmount", value); }
        }
    }
}
