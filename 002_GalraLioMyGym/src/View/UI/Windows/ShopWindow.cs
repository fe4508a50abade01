/*
 * Shop window that reads its options on opening to choose what to show. It shows either the sport
 * resource category scrolled to one resource, an item category scrolled to an estate type, or the
 * list of categories. The scroll target is the matching entry's index in a config table, turned
 * into a fraction and applied one frame later by a coroutine. Cancel steps back from a category to
 * the list before it closes the window. Hiding resets the view model to the category list with no
 * items.
 */
using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;
using Object = UnityEngine.Object;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopWindow : Window<ShopWindowViewModel, ShopWindowOptions>
    {
        public override WindowType Type
        {
            get { return new XShop(); }
        }

        protected override bool NeedInitDealy
        {
            get { return true; }
        }

        protected override ShopWindowOptions DefaultOptions
        {
            get
            {
                return new ShopWindowOptions()
                {
                    ScrollLocked = false
                };
            }
        }

        protected override void ParseOptions(ShopWindowOptions opts)
        {
            // An active resource takes precedence over Category and returns early, so ScrollLocked
            // from the options is not applied on this path.
            if (opts.ShowResource != null && opts.ShowResource.IsActive)
            {
                ViewModel.ShowCategory(ShopItemType.SportResources);
                var pos = PositionOfSportResource(opts.ShowResource);
                StartCoroutine(ScrollToPos(pos));
                return;
            }
            else if (opts.Category != ShopItemType.Nothing)
            {
                ViewModel.ShowCategory(opts.Category);
                var pos = PositionOfEstateType(opts.ShowEstateType);
                StartCoroutine(ScrollToPos(pos));
            }
            else
            {
                ViewModel.ShowCategories();
            }

            ViewModel.ScrollLocked = opts.ScrollLocked;
        }

        public override void OnCancelPressed()
        {
            // Inside a category, cancel only goes back to the category list; only from the list
            // does the base class handle it.
            if (!ViewModel.CategoriesShown)
            {
                ViewModel.ShowCategories();
                return;
            }
            base.OnCancelPressed();
        }

        private float PositionOfEstateType(EstateType estateType)
        {
            // A null estate type scrolls to the top, position 0.
            return estateType == null ? 
                0 : 
                PositionOf(estateType.id, DataTables.instance.shopEquip, (int id, EquipDecorShopConfig item) => id == item.Id);
        }
  
        private float PositionOfSportResource(StorableType resource)
        {
            return PositionOf(resource, DataTables.instance.sportResources, 
                (StorableType id, SportResourceConfig item) => id == item.Id);   
        }

        /// <summary>
        /// This is a linear search that maps the index of the first match to a scroll fraction. A
        /// match at index 3 of 5 entries gives (3-1)/4 = 0.5, a match at index 0 gives -0.25, which
        /// is clamped to 0, and no match gives 0. With a one-entry table the float division gives
        /// negative infinity, which Math.Max also turns into 0.
        /// </summary>
        private float PositionOf<T1, T2>(T1 id, T2[] table, Func<T1, T2, bool> equal)
        {
            var defValue = 0f;
            for (int i = 0; i < table.Length; i++)
            {
                if (equal.Invoke(id, table[i]))
                {
                    return Math.Max(0, (i - 1) * 1f / (table.Length - 1));
                }
            }

            return defValue;
        }

        private IEnumerator ScrollToPos(float pos)
        {
            // The position is set one frame after the category switch, not in the same call.
            yield return null;
            ViewModel.ScrollPosition = pos;
        }

        protected override void OnHide()
        {
            base.OnHide();
            ViewModel.ShowCategories();
            // Clearing the items after ShowCategories leaves the next opening with no items from
            // this visit.
            ViewModel.CurrentItems.Clear();
            // The flag is cleared after ShowCategories, so it ends up false whatever
            // ShowCategories set it to.
            ViewModel.CategoriesShown = false;
        }
    }
}
