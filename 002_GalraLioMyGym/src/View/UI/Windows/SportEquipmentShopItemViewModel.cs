/*
 * Shop entry for sport equipment with a 3D preview, a storage count and a buy action. CanBeBought
 * combines the inherited lock with CantPlaceMore, so a change to CantPlaceMore also re-announces
 * CanBeBought. Buying hides the window first and then dispatches the injected signal with the
 * item's Data.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SportEquipmentShopItemViewModel : ShopItem3DViewModel
    {
        private TryToBuySportEquipSignal tryToBuySportEquipSignal;
        [Inject]
        public TryToBuySportEquipSignal TryToBuySportEquipSignal
        {
            get { return tryToBuySportEquipSignal; }
            set
            {
                if (Equals(tryToBuySportEquipSignal, value)) return;
                tryToBuySportEquipSignal = value;
                OnPropertyChanged(nameof(TryToBuySportEquipSignal));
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

        /// <summary>
        /// An unlocked item with CantPlaceMore set to true gives false; the item is buyable only
        /// when it is both unlocked and placeable.
        /// </summary>
        [Binding]
        public bool CanBeBought => !Lock.IsLocked && !CantPlaceMore;

        private bool cantPlaceMore;
        [Binding]
        public bool CantPlaceMore
        {
            get { return cantPlaceMore; }
            set
            {
                if (cantPlaceMore == value) return;
                cantPlaceMore = value;
                OnPropertyChanged(nameof(CanBeBought));
                OnPropertyChanged(nameof(CantPlaceMore));
            }
        }
        /// <summary>
        /// Not bound to the UI; it is the payload sent with the buy signal.
        /// </summary>
        private SportEquipShopItem data;
        public SportEquipShopItem Data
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
            // The window is hidden before the buy signal goes out, and both the hide request and
            // the buy signal must already be injected.
            HideWindow();
            TryToBuySportEquipSignal.Dispatch(Data);
        }
    }
}
