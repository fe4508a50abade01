/*
 * Shop entry for a sport resource with buy and skip actions. The injected signals carry this view
 * model itself to whatever handles buying or skipping. The injected ShoppingProvider is used only
 * in CheckForUpdate. Bound properties hold the storage count, icon, force-show and availability
 * flags for skipping, and the skip price. CheckForUpdate swaps the lock for a NoLock once the lock
 * says it no longer holds for this item, then copies the lock's skip price into SkipPrice.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SportResourcesShopItemViewModel : ShopItemViewModel
    {
        private TryToBuySportResourceSignal tryToBuySignal;
        [Inject]
        public TryToBuySportResourceSignal TryToBuySignal
        {
            get { return tryToBuySignal; }
            set
            {
                if (Equals(tryToBuySignal, value)) return;
                tryToBuySignal = value;
                OnPropertyChanged(nameof(TryToBuySignal));
            }
        }

        private TryToSkipSportResourceSignal tryToSkipSignal;
        [Inject]
        public TryToSkipSportResourceSignal TryToSkipSignal
        {
            get { return tryToSkipSignal; }
            set
            {
                if (Equals(tryToSkipSignal, value)) return;
                tryToSkipSignal = value;
                OnPropertyChanged(nameof(TryToSkipSignal));
            }
        }

        /// <summary>
        /// Read only by CheckForUpdate, where it is passed into the lock check.
        /// </summary>
        private ShoppingProvider shop;
        [Inject]
        public ShoppingProvider Shop
        {
            get { return shop; }
            set
            {
                if (Equals(shop, value)) return;
                shop = value;
                OnPropertyChanged(nameof(Shop));
            }
        }

        private int inStorage;
        [Binding]
        public int InStorage
        {
            get { return inStorage; }
            set
            {
                if (inStorage == value) return;
                inStorage = value;
                OnPropertyChanged(nameof(InStorage));
            }
        }

        private Sprite icon;
        [Binding]
        public Sprite Icon
        {
            get { return icon; }
            set
            {
                if (Equals(icon, value)) return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        private bool forceShowSkip;
        [Binding]
        public bool ForceShowSkip
        {
            get { return forceShowSkip; }
            set
            {
                if (forceShowSkip == value) return;
                forceShowSkip = value;
                OnPropertyChanged(nameof(ForceShowSkip));
            }
        }

        private bool skipAvailable;
        [Binding]
        public bool SkipAvailable
        {
            get { return skipAvailable; }
            set
            {
                if (skipAvailable == value) return;
                skipAvailable = value;
                OnPropertyChanged(nameof(SkipAvailable));
            }
        }

        private int skipPrice;
        [Binding]
        public int SkipPrice
        {
            get { return skipPrice; }
            set
            {
                if (skipPrice == value) return;
                skipPrice = value;
                OnPropertyChanged(nameof(SkipPrice));
            }
        }

        /// <summary>
        /// Not bound to the UI; it serves as input to the lock check in CheckForUpdate.
        /// </summary>
        private SportResourceShopItem data;
        public SportResourceShopItem Data
        {
            get { return data; }
            set
            {
                if (Equals(data, value)) return;
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        [Binding]
        public void OnBuyClicked()
        {
            // Sends the whole view model, not just Data, so handlers get this entry's bindable
            // state along with it.
            TryToBuySignal.Dispatch(this);
        }

        [Binding]
        public void OnSkipClicked()
        {
            // Like buying, skipping hands over this view model itself.
            TryToSkipSignal.Dispatch(this);
        }

        public override void CheckForUpdate()
        {
            // Data and Shop must already be set, since both are passed to the check. Replacing the
            // lock goes through the Lock setter, which also announces IsLocked.
            if (!Lock.StillLocked(Data, Shop))
                Lock = new NoLock();
            // This runs whether or not the lock was replaced, so once unlocked, SkipPrice takes
            // the NoLock's value.
            SkipPrice = Lock.SkipPrice;
        }
    }
}
