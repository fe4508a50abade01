/*
 * Presents the club room's style progress: style level, progress toward the next level, points
 * from gym size and from placed decor, and whether decor can be bought yet. Start calls Refresh to
 * pull these values from the room capacity and equipment managers. It then compares the cheapest
 * decor level requirement with the player's level. Refresh is public and recomputes every bound
 * style value, so calling it again brings them up to date. Two bound actions leave this view:
 * ShowDecor opens the shop on the Decor category, and ShowExpand hides the window and starts
 * expanding the club room.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityWeld.Binding;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class StyleWindowViewModel : General.WindowViewModel
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        private IPlayerProfileManager playerProfile;

        [Inject]
        public IPlayerProfileManager PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (Equals(playerProfile, value)) return;
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public ShoppingProvider Shop { get; set; }

        private bool isDecorAvailable;

        [Binding]
        public bool IsDecorAvailable
        {
            get { return isDecorAvailable; }
            // Only this class sets it, from Start.
            private set
            {
                if (isDecorAvailable == value) return;
                isDecorAvailable = value;
                OnPropertyChanged("IsDecorAvailable");
            }
        }

        private int styleLevel;

        [Binding]
        public int StyleLevel
        {
            get { return styleLevel; }
            set
            {
                if (styleLevel == value) return;
                styleLevel = value;
                OnPropertyChanged("StyleLevel");
            }
        }

        private float styleSlider;

        [Binding]
        public float StyleSlider
        {
            get { return styleSlider; }
            set
            {
                if (styleSlider == value) return;
                styleSlider = value;
                OnPropertyChanged("StyleSlider");
            }
        }

        private string styleValue;

        [Binding]
        public string StyleValue
        {
            get { return styleValue; }
            set
            {
                if (string.Equals(styleValue, value, StringComparison.Ordinal)) return;
                styleValue = value;
                OnPropertyChanged("StyleValue");
            }
        }

        private string gymSizeText;

        [Binding]
        public string GymSizeText
        {
            get { return gymSizeText; }
            set
            {
                if (string.Equals(gymSizeText, value, StringComparison.Ordinal)) return;
                gymSizeText = value;
                OnPropertyChanged("GymSizeText");
            }
        }

        private int gymSizeStylePoints;

        [Binding]
        public int GymSizeStylePoints
        {
            get { return gymSizeStylePoints; }
            set
            {
                if (gymSizeStylePoints == value) return;
                gymSizeStylePoints = value;
                OnPropertyChanged("GymSizeStylePoints");
            }
        }

        private string decorsCountText;

        [Binding]
        public string DecorsCountText
        {
            get { return decorsCountText; }
            set
            {
                if (string.Equals(decorsCountText, value, StringComparison.Ordinal)) return;
                decorsCountText = value;
                OnPropertyChanged("DecorsCountText");
            }
        }

        private int decorPoints;

        [Binding]
        public int DecorPoints
        {
            get { return decorPoints; }
            set
            {
                if (decorPoints == value) return;
                decorPoints = value;
                OnPropertyChanged("DecorPoints");
            }
        }

        [Binding]
        public void ShowDecor()
        {
            // Opens the XShop window with the Decor category preselected through the options
            // object.
            WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions()
            {
                Category = ShopItemType.Decor
            });
        }
        [Binding]
        public void ShowExpand()
        {
            WindowHideRequest.Dispatch();
            // Searches the scene for a BasePresenter on every call and asks its
            // IClubInteractionProvider for the club room; if no BasePresenter exists, the chained
            // call throws NullReferenceException.
            FindObjectOfType<BasePresenter>().GetComponent<IClubInteractionProvider>().GetRoomOfType(RoomType.Club).StartExpand();
        }

        

        protected override void Start()
        {
            base.Start();
            Refresh();
            // Decor counts as available once the lowest levelRequirement among decor items in the
            // default shop is at most the player's level; a lowest requirement of 5 with level 4
            // gives false. Min throws InvalidOperationException if the shop has no decor items.
            IsDecorAvailable = Shop.DefaultShop.GetItems<DecorShopItem>().Min(item => item.Estate.levelRequirement) <=
                               this.PlayerProfile.level;
        }

        public void Refresh()
        {
            var roomCapacity = RoomManager.RoomCapacity;
            var roomType = RoomType.Club;
            int stylePoints = roomCapacity.GetNormalStylePoints(roomType);
            int maxStylePoints = roomCapacity.GetNormalStylePointsMax(roomType);
            var isMaxStyleLevel = roomCapacity.IsMaxStyleLevel(roomType);
			// The level is derived from the total style points, while the slider and text below
			// use the normal points and their max.
			StyleLevel = roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(roomType));
			// Multiplying by 1f forces float division, so 30 of 120 points gives 0.25 instead of
			// integer 0; a max of 0 yields NaN or infinity.
			StyleSlider =  stylePoints*1f/maxStylePoints;

            // At max level the text shows "MAX" instead of a fraction such as "30/120".
            if (isMaxStyleLevel)
            {
                StyleValue = "MAX";
            }
            else
            {
                StyleValue = string.Format("{0}/{1}", stylePoints, maxStylePoints);
            }


            // The club's size in cells is passed as the format argument of the localized string.
            GymSizeText = Loc.Get("styleWindowCurrentGymSize",
                RoomManager.Get<ClubRoom>().SizeInCells);
            GymSizeStylePoints = roomCapacity.GetTotalExpandStylePoints(RoomType.Club);

            // The count and the sum both filter for decor equipment in the Idle state; two idle
            // decors with style 3 and 5 give a count of 2 and DecorPoints of 8.
            DecorsCountText = Loc.Get("styleWindowCurrentDecors",
                EquipmentManager.Equipments.Count(
                    i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle));
            DecorPoints = EquipmentManager.Equipments
                .Where(i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle)
                .Sum(i => i.Value.estateType.style);

        }
    }
}
