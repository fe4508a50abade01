/*
 * Options the shop window reads when it opens: which category to show, whether scrolling is
 * locked, and a resource or estate type to scroll to. An active ShowResource takes precedence over
 * Category.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopWindowOptions : IWindowOptions
    {
        public ShopItemType Category { get; set; }
        public bool ScrollLocked { get; set; }

        public StorableType ShowResource { get; set; }

        public EstateType ShowEstateType { get; set; }
    }
}
