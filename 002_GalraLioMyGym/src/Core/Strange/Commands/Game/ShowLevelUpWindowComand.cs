/*
 * Shows the scene's level-up window for the injected Level. It fills the window with the profile's
 * level-up rewards and with unlock slots for the content opening at that level, and keeps a
 * rewarded-video button in step with ad availability. The command is retained from Execute until
 * the window's hide callback runs OnLevelUpClosed. That method grants the base reward,
 * unsubscribes the three ad events and releases the command. The counting helpers and the Push
 * helpers must agree, because the total item count is sent to the view before the slots are filled
 * in a fixed order.
 */
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.View.UI;
using System;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class ShowLevelUpWindowComand : strange.extensions.command.impl.Command
    {
        private LevelUpView view;

        [Inject] public int Level { get; set; }
        [Inject] public ILogicPlayerProfile PlayerProfile { get; set; }
        [Inject] public IPlayerProfileManager IPlayerProfileManager { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }
        [Inject] public LogicAdvertisements LogicAdvertisements { get; set; }
        [Inject] public ShoppingProvider Shop { get; set; }

        public override void Execute()
        {
            Retain();

            // Uses the levelUp view of the first GUIRoot found in the scene; the command keeps it
            // in view until closing.
            view = GameObject.FindObjectOfType<GUIRoot>().levelUp;
            view.Level = Level;
            view.Show();

            PrepareLevelUpWindow();

            // Hiding the view, whether by the player or by the ad flow, ends the command through
            // OnLevelUpClosed.
            view.OnHide_Callback = OnLevelUpClosed;
            // Each of these three ad events re-evaluates the rewarded-video button while the
            // window is open.
            Advertisements.Advertisements.instance.onRewardedVideoWatched += UpdateAdView;
            Advertisements.Advertisements.instance.onRewardedVideoAvailable += UpdateAdView;
            Advertisements.Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateAdView;
        }

        private void OnLevelUpClosed()
        {
            // The base reward is granted on every close, separately from any multiplier reward
            // granted after a watched video.
            PlayerProfile.GiveLevelUpReward();

            Advertisements.Advertisements.instance.onRewardedVideoWatched -= UpdateAdView;
            Advertisements.Advertisements.instance.onRewardedVideoAvailable -= UpdateAdView;
            Advertisements.Advertisements.instance.UpdateAdverticementEnabled_Callback -= UpdateAdView;

            // Clears the callback and the view reference so a later hide of the shared view does
            // not call back into this finished command.
            view.OnHide_Callback = null;
            view = null;

            Release();
        }

        /// <summary>
        /// Shows the rewarded-video button only when an ad is available for the configured
        /// placement. Pressing it plays the video, grants the multiplier reward if it completed,
        /// and then hides the window in either case.
        /// </summary>
        private void UpdateAdView()
        {
            var rewardConfig = view.RewardConfig;
            if (LogicAdvertisements.IsRewardedVideoAvailable(rewardConfig.PlacementStr))
            {
                // Displays the larger of the two multipliers; for example, a resource multiplier
                // of 2 and a currency multiplier of 3 display 3.
                view.MultiplierReward = Math.Max(rewardConfig.MultiplierResource, rewardConfig.MultiplierCurrency);
                view.RewardedVideoGUI(true,
                    () => {
                        LogicAdvertisements.ShowRewardedVideo(onComplete => {
                            if (onComplete)
                            {
                                PlayerProfile.GiveMultiplierLevelUpReward();
                            }
                            view.Hide();
                        }, rewardConfig.PlacementStr);
                    });
            }
            else
            {
                view.RewardedVideoGUI(false, null);
            }
        }

        private void PrepareLevelUpWindow()
        {
            // Needs view to be set already, since it reads view.RewardConfig.
            UpdateAdView();

            // Removes any earlier reward entries before adding this level's entries.
            view.ClearRewardContainer();
            
            // The first entry is the reward's value, shown with no icon; one entry with its
            // storable icon follows for each reward resource.
            view.CreateRewardResourceView(PlayerProfile.levelUpReward.value, null);

            foreach (var stor in PlayerProfile.levelUpReward.resources)
            {
                view.CreateRewardResourceView(stor.Value, Storable.GetIcon(stor.Key));
            }

            var equipments = GetUnlockedEquipment();
            var wallFloors = GetUnlockedWallFloor();
            
            // The total must equal the slots filled below. For example, Level 2 with 2 equipment
            // items, 1 interior item and no Club expansion gives 2+1+1+0 = 4.
            var itemCount = equipments.Count + wallFloors.Count + NotifyAboutCapacity() + NotificationAboutExpand();
            view.UpdateItemsCount(itemCount);
            
            // Slots are filled in this order: equipment, then wall/floor, then capacity, then
            // expand. In the example above, equipment takes slots 0–1, interior takes slot 2 and
            // capacity takes slot 3.
            var index = 0;
            index += PushEquipsToUnlocksView(index, equipments);
            index += PushWallFloorToUnlocksView(wallFloors, index);
            index += PushCapacityUnlock(index);
            index += PushExpandUnlock(index);
        }

        /// <summary>
        /// Returns the shops from AllShops that equal DefaultShop, so items are only taken from the
        /// default shop.
        /// </summary>
        private IEnumerable<Logic.Shop.Facade.Shop> ShopProvider()
        {
            return Shop.AllShops.Where(shop => shop.Equals(Shop.DefaultShop)).ToList();
        }

        private List<Data.Estate.EstateType> GetUnlockedEquipment()
        {
            var idToEquipment = DataTables.instance.estateTypes;
            var resultEquipments = new List<Data.Estate.EstateType>();
            var shopItems = ShopProvider().SelectMany(shop => shop.GetItems<EstateShopItem>()).ToList();

            foreach (var equip in idToEquipment)
            {
                // Only estate types whose required level equals this exact level are included, and
                // only if the default shop sells an item with the same id.
                if (equip.Value.levelRequirement == Level
                    && shopItems.Any(item => item.Id == equip.Value.id))
                {
                    resultEquipments.Add(equip.Value);
                }
            }

            return resultEquipments;
        }

        /// <summary>
        /// Interior items count as unlocked when their price level equals this exact level.
        /// </summary>
        private List<InteriorShopItem> GetUnlockedWallFloor()
        {
            return ShopProvider()
                .SelectMany(shop => shop.GetItems<InteriorShopItem>())
                .Where(paint => paint.Price.Level == Level)
                .ToList();
        }

        /// <summary>
        /// Adds one capacity notice slot for levels 3 and below, and none above.
        /// </summary>
        private int NotifyAboutCapacity()
        {
            if (Level <= 3)
                return 1;

            return 0;
        }

        /// <summary>
        /// Adds at most one slot, even when several Club expansion entries unlock at this level.
        /// </summary>
        private int NotificationAboutExpand()
        {
            if (DataTables.instance.expand.Any(x => x.Key.roomName == "Club" && x.Value.unlockLevel == Level))
                return 1;

            return 0;
        }

        private int PushEquipsToUnlocksView(int offsetIdx, List<Data.Estate.EstateType> list)
        {
            IEnumerable<Logic.Shop.Facade.Shop> shops = ShopProvider();

            for (int i = 0; i < list.Count; ++i)
            {
                var equip = list[i];
                // The slot index is shifted by offsetIdx so this group follows any earlier groups.
                LevelUpUnlockItem unlockView = view.items[i + offsetIdx];

                if (equip.itemType == Data.Estate.EstateType.Subtype.Equipment)
                {
                    // Equipment gets an icon looked up by its locNameId.
                    unlockView.Icon = ResourcesProvider.GetEquipmentIcon(equip.locNameId);
                }
                else if (equip.itemType == Data.Estate.EstateType.Subtype.Decor)
                {
                    // Decor shows its shop item's mesh prefab instead; if no matching item or
                    // prefab exists, the slot is left unchanged but still counted.
                    var shopItem = shops.SelectMany(shop => shop.GetItems<EstateShopItem>()).FirstOrDefault(candidate => candidate.Id == equip.id);
                    if (shopItem != null)
                    {
                        var ps = shopItem.MeshPrefab;
                        if (ps != null)
                            unlockView.PrefabName = ps;
                    }
                }
            }

            return list.Count;
        }

        private int PushWallFloorToUnlocksView(List<InteriorShopItem> list, int offsetIdx)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                var paint = list[i];
                LevelUpUnlockItem unlockView = view.items[i + offsetIdx];
				unlockView.EnableAsInteriorItem(paint);
            }

            return list.Count;
        }

        private int PushCapacityUnlock(int offsetIdx)
        {
            if (NotifyAboutCapacity() > 0)
                view.items[offsetIdx].CapacityOn = true;

            // Returns the same value NotifyAboutCapacity gave when the total was counted, which
            // keeps the index offsets consistent.
            return NotifyAboutCapacity();
        }

        private int PushExpandUnlock(int offsetIdx)
        {
            if (NotificationAboutExpand() > 0)
            {
                view.items[offsetIdx].ExpandOn = true;
                return 1;
            }
            return 0;
        }

        [Obsolete]
        private int PushResources(int offsetIdx)
        {
            var resources = PlayerProfile.levelUpReward.resources;
            if (resources.Count > 0)
            {
                int counter = 0;
                foreach (var stor in resources)
                {
                    view.items[offsetIdx + counter].SetResource(Storable.GetIcon(stor.Key), 1);
                    counter++;
                }
            }

            return PlayerProfile.levelUpReward.resources.Count;
        }

        [Obsolete]
        private int PushCoins(int offsetIdx, int count)
        {
            if (count > 0)
                view.items[offsetIdx].Coins = count;

            if (count > 0)
                return 1;

            return 0;
        }
    }
}
