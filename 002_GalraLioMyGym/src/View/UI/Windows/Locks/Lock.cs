/*
 * Base view model for an item's lock state, bound to the UI through UnityWeld and raising property
 * change notifications. Each reason flag defaults to false and each requirement to empty or zero,
 * so a subclass overrides only what applies to it. IsLocked defaults to true and is turned off
 * only by an override such as NoLock.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    [Binding]
    public abstract class Lock : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds the handler with a compare-and-swap loop: it combines into a snapshot and
            // retries if another thread replaced the field meanwhile, so concurrent subscriptions
            // are not lost and no lock is taken.
            add
            {
                PropertyChangedEventHandler original, combined;
                do
                {
                    original = _propertyChanged;
                    combined = (PropertyChangedEventHandler) Delegate.Combine(original, value);
                } while (
                    !ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combined, original), original));
            }
            // Same retry loop for removal; removing a handler that was never added leaves the list
            // unchanged.
            remove
            {
                PropertyChangedEventHandler original, reduced;
                do
                {
                    original = _propertyChanged;
                    reduced = (PropertyChangedEventHandler) Delegate.Remove(original, value);
                } while (
                    !ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _propertyChanged, reduced, original), original));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reads the field once so a concurrent unsubscribe cannot null it between the check
            // and the call.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (!ReferenceEquals(handler, null))
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        [Binding]
        public virtual bool IsLocked => true;

        [Binding]
        public virtual bool IsLockedByLevel => false;

        [Binding]
        public virtual bool IsLockedByGymExpand => false;

        [Binding]
        public virtual bool IsLockedByGymSize => false;

        [Binding]
        public virtual bool IsLockedByTime => false;

        [Binding]
        public virtual string RoomNeeded => string.Empty;

        [Binding]
        public virtual string TimeTillUnlock => string.Empty;

        [Binding]
        public virtual int LevelNeeded => 0;

        [Binding]
        public virtual int GymSizeNeeded => 0;

        [Binding]
        public virtual int SkipPrice => 0;

        /// <summary>
        /// The base rule keeps the lock in force whatever the item or shop.
        /// </summary>
        public virtual bool StillLocked(ShopItem item, ShoppingProvider shop)
        {
            return true;
        }
    }
}
