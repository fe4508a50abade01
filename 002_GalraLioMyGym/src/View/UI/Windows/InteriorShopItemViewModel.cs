/*
 * Presents one interior shop entry to UnityWeld bindings. It keeps an interior id, an ownership
 * flag and a wall-or-floor preview switch. ShowPrice and ShowFloorPreview are worked out on each
 * read, so the setters they depend on raise change events for them as well.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class InteriorShopItemViewModel : ShopItemViewModel
    {
        private int m_interiorId;

        [Binding]
        public int InteriorId
        {
            get { return m_interiorId; }
            set
            {
                if (m_interiorId == value)
                    return;
                m_interiorId = value;
                OnPropertyChanged("InteriorId");
            }
        }

        private bool m_isOwned;
        [Binding]
        public bool IsOwned
        {
            get { return m_isOwned; }
            set
            {
                if (m_isOwned == value) return;
                m_isOwned = value;
                // ShowPrice depends on ownership, so it is notified along with IsOwned.
                OnPropertyChanged("ShowPrice");
                OnPropertyChanged("IsOwned");
            }
        }

        [Binding]
        public bool ShowPrice
        {
            // IsLocked comes from the base model, e.g. an unlocked item that is not owned shows
            // its price and an owned one never does.
            get { return !IsLocked && !IsOwned; }
        }

        private bool m_showWallPreview;
        
        [Binding]
        public bool ShowWallPreview
        {
            get { return m_showWallPreview; }
            set
            {
                if (m_showWallPreview == value)
                    return;
                m_showWallPreview = value;
                // Wall and floor previews are mutually exclusive, so one flag drives both
                // bindings.
                OnPropertyChanged("ShowFloorPreview");
                OnPropertyChanged("ShowWallPreview");
            }
        }

        [Binding]
        public bool ShowFloorPreview
        {
            get { return !ShowWallPreview; }
        }

        private InteriorShopItem m_data;

        public InteriorShopItem Data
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
    }
}
