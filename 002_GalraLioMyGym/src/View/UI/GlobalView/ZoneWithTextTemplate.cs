/*
 * Bindable sign template with an availability flag, a text and a sprite. HqZoneInfoProvider fills
 * it with the unclaimed task count.
 */
using GalraLio.MyGym.Logic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class ZoneWithTextTemplate : ZoneSignTemplate
    {
        [UnityWeld.Binding.Binding]
        public bool IsAvailable { get; set; }

        [UnityWeld.Binding.Binding]
        public string Text { get; set; }

        [UnityWeld.Binding.Binding]
        public Sprite Sprite { get; set; }
    }
}
