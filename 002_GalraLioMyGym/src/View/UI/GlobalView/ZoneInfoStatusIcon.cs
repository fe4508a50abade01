using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    /// <summary>
    /// Sign for a usable zone: a bound list of status icons.
    /// </summary>
    [UnityWeld.Binding.Binding]
    public class UnlockedZone : ZoneSignTemplate
    {
        [UnityWeld.Binding.Binding]
        public UnityWeld.Binding.ObservableList<ZoneInfoStatusIcon> InfoIcons { get; } =
            new UnityWeld.Binding.ObservableList<ZoneInfoStatusIcon>();
    }

    [UnityWeld.Binding.Binding]
    public class ZoneInfoStatusIcon
    {
        /// <summary>
        /// One icon entry per occurrence; equal sprites are grouped by the provider.
        /// </summary>
        public ZoneInfoStatusIcon(Sprite sprite)
        {
            Sprite = sprite;
        }

        /// <summary>
        /// Have to provide a Sprite here because of PropertyMap settings. Texture2D does not work since it is not visible in runtime
        /// </summary>
        [UnityWeld.Binding.Binding]
        public Sprite Sprite { get; set; }
    }
}
