using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Opens the window that offers to buy what the player lacks of ItemPrice for FitBucks.
    /// Callback gets true once the lack was bought, false when the player did not buy it.
    /// ShowHavingItems lists every item with held/needed counts instead of only the missing
    /// amounts; UseFormatter colours those counts by whether enough is held.
    /// </summary>
    public class BuyMissingResourcesWindowOptions : IWindowOptions
    {
        public ItemPrice ItemPrice { get; set; }
        public Action<bool> Callback { get; set; }
        public bool ShowHavingItems { get; set; }
        public bool UseFormatter { get; set; }
    }
}
