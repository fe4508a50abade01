/*
 * Presents one decor shop entry to UnityWeld bindings on top of the shared 3D shop item model,
 * adding a like count and the decor record. Pressing buy hides the window and then dispatches the
 * injected purchase signal with Data, so Data and the signal must both be set before the button is
 * used. Every setter returns early on an equal value, so notifications fire only on real changes.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class DecorShopItemViewModel : ShopItem3DViewModel
    {
        private TryToBuyDecorOrEquipSignal m_tryToBuyDecorOrEquipSignal;

        [Inject]
        public TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal
        {
            get { return m_tryToBuyDecorOrEquipSignal; }
            set
            {
                // Equals handles a null field or value, so clearing an already-null signal raises
                // nothing.
                if (Equals(m_tryToBuyDecorOrEquipSignal, value))
                    return;
                m_tryToBuyDecorOrEquipSignal = value;
                OnPropertyChanged("TryToBuyDecorOrEquipSignal");
            }
        }

        private int m_likes;

        [Binding]
        public int Likes
        {
            get { return m_likes; }
            set
            {
                if (m_likes == value)
                    return;
                m_likes = value;
                OnPropertyChanged("Likes");
            }
        }

        private DecorShopItem m_data;

        public DecorShopItem Data
        {
            get { return m_data; }
            set
            {
                if (Equals(m_data, value))
                    return;
                m_data = value;
                OnPropertyChanged("Data");
            }
        }

        [Binding]
        public void OnBuyClicked()
        {
            // The window is hidden before the purchase signal goes out, so listeners reacting to
            // the dispatch see it already closing.
            HideWindow();
            TryToBuyDecorOrEquipSignal.Dispatch(Data);
            GalraLio.Debug.Log("Decor buy clicked");
        }
    }
}
