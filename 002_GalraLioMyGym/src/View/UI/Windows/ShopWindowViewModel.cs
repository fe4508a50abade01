/*
 * Shop window view model for the default shop, offering equipment, decor, sport equipment and
 * sport resources categories. It decides each category's lock from the player profile level and
 * from the sport club room's expansion. It also exposes whether interior customizing is available
 * and whether it has new items. While enabled, a coroutine polls the items currently shown twice a
 * second so they can refresh themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    [UnityWeld.Binding.Binding]
    public class ShopWindowViewModel : AbstractShopWindowViewModel
    {
        private ILogicPlayerProfile _playerProfile;
        private bool _hasInteriorUpdates;
        private int _customizeStartLevel;
        private IEnumerable<ShopCategoryViewModel> _categoryModels;
        private Coroutine _updateCurrentItemsRoutine;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }


        [Inject]
        public IRoomManager RoomManager { get; set; }


        /// <summary>
        /// The setter raises a change even when the same profile is assigned again.
        /// </summary>
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return _playerProfile; }
            set
            {
                _playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        /// <summary>
        /// Lowest level requirement among all decor items, recomputed on every read; LINQ Min
        /// throws if the default shop has no decor items.
        /// </summary>
        [UnityWeld.Binding.Binding]
        public int DecorUnblockLevel
        {
            get
            {
                int ret = ShoppingProvider.DefaultShop.GetItems<DecorShopItem>().Min(item => item.Estate.levelRequirement);
                return ret;
            }
        }

        [UnityWeld.Binding.Binding]
        public ShopCategoryViewModel EquipmentCategory
        {
            get { return Categories[ShopItemType.Equipment]; }
        }

        [UnityWeld.Binding.Binding]
        public ShopCategoryViewModel DecorCategory
        {
            get { return Categories[ShopItemType.Decor]; }
        }

        [UnityWeld.Binding.Binding]
        public ShopCategoryViewModel SportEquipmentCategory
        {
            get { return Categories[ShopItemType.SportEquipment]; }
        }

        [UnityWeld.Binding.Binding]
        public ShopCategoryViewModel SportResourcesCategory
        {
            get { return Categories[ShopItemType.SportResources]; }
        }

        [UnityWeld.Binding.Binding]
        public void ShowEquipment()
        {
            ShowCategory(EquipmentCategory);
        }

        [UnityWeld.Binding.Binding]
        public void ShowDecor()
        {
            ShowCategory(DecorCategory);
        }

        [UnityWeld.Binding.Binding]
        public void ShowSportResources()
        {
            ShowCategory(SportResourcesCategory);
        }

        [UnityWeld.Binding.Binding]
        public void ShowSportEquipment()
        {
            ShowCategory(SportEquipmentCategory);
        }

        [UnityWeld.Binding.Binding]
        public bool HasInteriorUpdates
        {
            get { return _hasInteriorUpdates; }
            set
            {
                if (_hasInteriorUpdates == value) return;
                _hasInteriorUpdates = value;
                OnPropertyChanged("HasInteriorUpdates");
            }
        }

        [UnityWeld.Binding.Binding]
        public int CustomizeStartLevel
        {
            get { return _customizeStartLevel; }
            set
            {
                if (_customizeStartLevel == value) return;
                _customizeStartLevel = value;
                OnPropertyChanged("CustomizeStartLevel");
            }
        }

        /// <summary>
        /// Customizing opens at the lowest wall price level: walls at levels 3 and 5 give 3, so a
        /// level 3 player has it available. Interior updates are flagged when any new item belongs
        /// to the floor or walls categories. As with DecorUnblockLevel, Min throws on an empty wall
        /// list.
        /// </summary>
        protected override void OnShowCategories()
        {
            CustomizeStartLevel = ShoppingProvider.DefaultShop.GetItems<WallShopItem>().Min(item => item.Price.Level);
            IsCustomizeAvailable = PlayerProfile.level >= CustomizeStartLevel;
            HasInteriorUpdates = ShoppingProvider.GetNew().Any(type => type.category == ShopItemType.Floor || type.category == ShopItemType.Walls);
        }

        /// <summary>
        /// Decor stays locked while its lowest requirement exceeds the player's level: a minimum of
        /// 4 with a level 3 player is locked, while 4 and 4 is open. Sport categories unlock only
        /// once the sport club room has an expand level above zero. Any other category type keeps
        /// whatever lock it had.
        /// </summary>
        protected override void UpdateLock(ShopCategoryViewModel category)
        {
            switch (category.Type)
            {
                case ShopItemType.Decor:
                    category.IsLocked = DecorUnblockLevel > PlayerProfile.level;
                    break;
                case ShopItemType.SportEquipment:
                case ShopItemType.SportResources:
                    category.IsLocked = RoomManager.Get<SportClubRoom>().ExpandLevel <= 0;
                    break;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Stops the polling loop started in OnEnable.
            StopCoroutine(_updateCurrentItemsRoutine);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The coroutine handle is kept so OnDisable can stop exactly this loop.
            _updateCurrentItemsRoutine = StartCoroutine(UpdateCurrentItems());
        }

        /// <summary>
        /// Never ends on its own; each pass asks every currently shown item to check for updates,
        /// then waits half a second of scaled time.
        /// </summary>
        private IEnumerator UpdateCurrentItems()
        {
            while (true)
            {
                foreach (var item in CurrentItems) item.CheckForUpdate();
                yield return new WaitForSeconds(0.5f);
            }
        }

        protected override IEnumerable<ShopCategoryViewModel> CategoryModels
        {
            get
            {
                // Built once and cached, so every read returns the same category instances in the
                // order equipment, decor, sport equipment, sport resources.
                return _categoryModels ??
                       (_categoryModels = new ShopCategoryViewModel[]
                       {
                           new EquipmentCategory(),
                           new DecorCategory(),
                           new SportEquipmentCategory(),
                           new SportResourcesCategory()
                       });
            }
        }

        protected override string Title => "shopHeader";
        /// <summary>
        /// The default shop customizes the gym.
        /// </summary>
        protected override RoomType RoomToCustomize => RoomType.Club;
        /// <summary>
        /// Same shop that the decor and wall level queries read.
        /// </summary>
        protected override Shop Shop => ShoppingProvider.DefaultShop;
    }
}
