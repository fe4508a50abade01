/*
 * Presents one equipment shop entry to UnityWeld bindings with exercise stats, a stock counter and
 * a purchase action. Several bound properties are derived on each read from Stats, InStock,
 * MaxInStock and the inherited Lock, so every setter re-raises change events for the derived names
 * as well as its own. Buying hides the window and dispatches the injected signal with the Data
 * record, just as the decor entry does.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class EquipmentShopItemViewModel : ShopItem3DViewModel
    {
        private TryToBuyDecorOrEquipSignal m_tryToBuyDecorOrEquipSignal;

        [Inject]
        public TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal
        {
            get { return m_tryToBuyDecorOrEquipSignal; }
            set
            {
                if (Equals(m_tryToBuyDecorOrEquipSignal, value))
                    return;
                m_tryToBuyDecorOrEquipSignal = value;
                OnPropertyChanged("TryToBuyDecorOrEquipSignal");
            }
        }
        
        [Binding]
        public float ExercisePower
        {
            // Scales the stat down by four, e.g. a MainNormalizedValue of 2 binds as 0.5; Stats
            // must be assigned before any binding reads this.
            get { return Stats.MainNormalizedValue / 4f; }
        }
        
        [Binding]
        public Sprite ExerciseSprite
        {
            // Looks the icon up from Stats.Type on each read, so it follows Stats without caching.
            get { return GUICollections.GetExerciseIcon(Stats.Type); }
        }

        private Stats m_stats;
        public Stats Stats
        {
            get { return m_stats; }
            set
            {
                if (Equals(m_stats, value))
                    return;
                m_stats = value;
                // ExercisePower and ExerciseSprite are computed from Stats, so their change events
                // must be raised here for bound views to refresh.
                OnPropertyChanged("ExercisePower");
                OnPropertyChanged("ExerciseSprite");
                OnPropertyChanged("Stats");
            }
        }

        [Binding]
        public string InStockValue
        {
            // Built on each read, e.g. InStock 3 and MaxInStock 5 give "3 / 5".
            get { return $"{InStock} / {MaxInStock}"; }
        }

        [Binding]
        public bool CantPlaceMore
        {
            // True once stock reaches the limit, e.g. 5 of 5, and also whenever MaxInStock is 0 or
            // negative.
            get { return InStock >= MaxInStock; }
        }

        [Binding]
        public override bool PreviewActive
        {
            // The preview shows only when the item is unlocked and there is still room to place
            // another.
            get { return !Lock.IsLocked && !CantPlaceMore; }
        }
        
        private int m_inStock;
        public int InStock
        {
            get { return m_inStock; }
            set
            {
                if (m_inStock == value)
                    return;
                m_inStock = value;
                // InStockValue, CantPlaceMore and PreviewActive all read InStock, so each gets its
                // own change event.
                OnPropertyChanged("InStockValue");
                OnPropertyChanged("CantPlaceMore");
                OnPropertyChanged("PreviewActive");
                OnPropertyChanged("InStock");
            }
        }

        private int m_maxInStock;

        public int MaxInStock
        {
            get { return m_maxInStock; }
            set
            {
                if (m_maxInStock == value)
                    return;
                m_maxInStock = value;
                OnPropertyChanged("InStockValue");
                OnPropertyChanged("CantPlaceMore");
                OnPropertyChanged("PreviewActive");
                OnPropertyChanged("MaxInStock");
            }
        }

        private EquipShopItem m_data;

        public EquipShopItem Data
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
            HideWindow();
            TryToBuyDecorOrEquipSignal.Dispatch(Data);
            GalraLio.Debug.Log("Equipment buy clicked");
        }
    }
}
