/*
 * Describes the shop's category tabs. Each category has a type, a localized title, bindable
 * HasUpdates and IsLocked flags, and a way to turn shop items into item view models. The generic
 * base fetches the items of its own ShopItem subtype from the given Shop and passes each one, with
 * the ShoppingProvider, to CreateViewModel. The four concrete categories implement CreateViewModel
 * to fill their type-specific fields. Each marks an item as new when the provider's GetNew list
 * holds an entry with the same category and id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using global::UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public abstract class ShopCategoryViewModel : INotifyPropertyChanged
    {
        public abstract ShopItemType Type { get; }

        public abstract string WindowTitle { get; }

        private bool hasUpdates;
        [Binding]
        public bool HasUpdates
        {
            get => hasUpdates;

            set
            {
                // Setting the same value raises no notification, so bindings are not refreshed for
                // nothing.
                if (hasUpdates == value)
                    return;
                hasUpdates = value;
                OnPropertyChanged("HasUpdates");
            }
        }

        private bool isLocked;
        [Binding]
        public bool IsLocked
        {
            get => isLocked;

            set
            {
                if (isLocked == value)
                    return;
                isLocked = value;
                OnPropertyChanged("IsLocked");
            }
        }

        public abstract List<ShopItemViewModel> GetItems(Shop shop, ShoppingProvider shoppingProvider);

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// NonSerialized keeps the subscribers out of any serialized copy of the category; add and
        /// remove combine handlers into this single multicast delegate.
        /// </summary>
        [NonSerialized] private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => propertyChanged = (PropertyChangedEventHandler) Delegate.Combine(propertyChanged, value);
            remove => propertyChanged = (PropertyChangedEventHandler) Delegate.Remove(propertyChanged, value);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call can't leave a null to invoke.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    public abstract class ShopCategoryViewModel<T> : ShopCategoryViewModel where T : ShopItem
    {
        protected abstract ShopItemViewModel CreateViewModel(ShoppingProvider shop, T data);

        /// <summary>
        /// Builds one view model per item of type T, in the order Shop.GetItems returns them; a
        /// shop with no items of that type gives an empty list.
        /// </summary>
        public override List<ShopItemViewModel> GetItems(Shop shop, ShoppingProvider shoppingProvider)
        {
            return shop.GetItems<T>()
                .Select(item => CreateViewModel(shoppingProvider, item))
                .ToList();
        }
    }

    public class EquipmentCategory : ShopCategoryViewModel<EquipShopItem>
    {
        public override ShopItemType Type => ShopItemType.Equipment;
        public override string WindowTitle => Loc.Get("shopTabEquipment");

        /// <summary>
        /// Stats come from the estate type table indexed by the item id. InStock is the equipment
        /// manager's count for this id, and MaxInStock is its maxSameEquipmentCount limit. IsNew
        /// scans the whole GetNew list once for each item.
        /// </summary>
        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, EquipShopItem data)
        {
            var viewModel = new EquipmentShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Stats = DataTables.instance.estateTypes[data.Id].stats,
                Mesh = data.MeshPrefab,
                InStock = shop.EquipmentManager.GetEquipmentsCount(data.Id),
                MaxInStock = shop.EquipmentManager.maxSameEquipmentCount,
                Lock = data.GetLock(),
                IsNew = shop.GetNew().Any(info => info.category == ShopItemType.Equipment && info.id == data.Id)
            };
            return viewModel;
        }
    }

    public class DecorCategory : ShopCategoryViewModel<DecorShopItem>
    {
        public override ShopItemType Type => ShopItemType.Decor;

        public override string WindowTitle => Loc.Get("shopTabDecor");

        /// <summary>
        /// Likes is filled from the item's Style, and decor items carry no stock counts.
        /// </summary>
        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, DecorShopItem data)
        {
            var viewModel = new DecorShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                Mesh = data.MeshPrefab,
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                Likes = data.Style
            };
            return viewModel;
        }
    }

    public class SportEquipmentCategory : ShopCategoryViewModel<SportEquipShopItem>
    {
        public override ShopItemType Type => ShopItemType.SportEquipment;
        public override string WindowTitle => Loc.Get("shopTabProEquip");

        /// <summary>
        /// CantPlaceMore is the inverse of the item's CanPlaceMore, and InStorage is its Count.
        /// </summary>
        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, SportEquipShopItem data)
        {
            var viewModel = new SportEquipmentShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                Mesh = data.MeshPrefab,
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                InStorage = data.Count,
                CantPlaceMore = !data.CanPlaceMore(),
            };
            return viewModel;
        }
    }

    public class SportResourcesCategory : ShopCategoryViewModel<SportResourceShopItem>
    {
        public override ShopItemType Type => ShopItemType.SportResources;
        public override string WindowTitle => Loc.Get("shopTabSportResources");

        /// <summary>
        /// Resources show an Icon instead of a mesh and always set ForceShowSkip.
        /// </summary>
        protected override ShopItemViewModel CreateViewModel(ShoppingProvider shop, SportResourceShopItem data)
        {
            var viewModel = new SportResourcesShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Price = data.Price,
                Lock = data.GetLock(),
                IsNew = shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
                InStorage = data.Count,
                Icon = data.Icon,

                ForceShowSkip = true,
            };
            return viewModel;
        }
    }
}
