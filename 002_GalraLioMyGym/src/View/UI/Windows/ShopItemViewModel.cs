/*
 * Base view model for one shop entry, bound to the UI through UnityWeld. Each setter ignores an
 * unchanged value and otherwise raises PropertyChanged so bindings refresh. The hide request is
 * injected, and HideWindow dispatches it, so injection must happen before a subclass calls
 * HideWindow. Price is a write-only shortcut that wraps a raw price in an ItemPriceViewModel, and
 * IsLocked is read straight from the current Lock. CheckForUpdate is an empty hook that subclasses
 * override.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class ShopItemViewModel : INotifyPropertyChanged
    {
        private WindowHideRequest windowHideRequest;
        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get { return windowHideRequest; }
            set
            {
                if (Equals(windowHideRequest, value)) return;
                windowHideRequest = value;
                OnPropertyChanged(nameof(WindowHideRequest));
            }
        }

        private string title;
        [Binding]
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Starting from Default gives bindings a price object to read before any price is
        /// assigned.
        /// </summary>
        private ItemPriceViewModel itemPrice = ItemPriceViewModel.Default;
        [Binding]
        public ItemPriceViewModel ItemPrice
        {
            get { return itemPrice; }
            set
            {
                if (Equals(itemPrice, value)) return;
                itemPrice = value;
                OnPropertyChanged(nameof(ItemPrice));
            }
        }

        /// <summary>
        /// A NoLock instance is the default, so Lock and IsLocked have an object to read before a
        /// real lock is set.
        /// </summary>
        private Lock lockCondition = new NoLock();

        [Binding]
        public Lock Lock
        {
            get { return lockCondition; }
            set
            {
                if (Equals(lockCondition, value)) return;
                lockCondition = value;
                // IsLocked has no field of its own; it is derived from Lock, so replacing the lock
                // must announce it too.
                OnPropertyChanged(nameof(IsLocked));
                OnPropertyChanged(nameof(Lock));
            }
        }

        [Binding]
        public bool IsLocked
        {
            get { return Lock.IsLocked; }
        }

        private bool isNew;
        [Binding]
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                if (isNew == value) return;
                isNew = value;
                OnPropertyChanged(nameof(IsNew));
            }
        }

        public ItemPrice Price
        {
            set
            {
                // Only the price is filled in; the other two constructor arguments are passed as
                // null.
                ItemPrice = new ItemPriceViewModel(value, null, null);
            }
        }

        public virtual void CheckForUpdate()
        {
        }

        protected void HideWindow()
        {
            // WindowHideRequest must already be injected here, or the call throws a
            // NullReferenceException.
            WindowHideRequest.Dispatch();
        }

        /// <summary>
        /// The attribute targets the event's backing delegate field, so subscribers are kept out of
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
