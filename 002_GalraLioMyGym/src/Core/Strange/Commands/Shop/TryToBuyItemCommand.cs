/*
 * Buys a decor, equipment or sport-equipment estate item through the estate shop protocol. A
 * preview runs first, and its accept or decline result decides whether the purchase is confirmed
 * or cancelled. When confirming fails, it falls back to converting bucks into the missing
 * currencies.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using GalraLio.Utils;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyItemCommand : PurchaseCommand
    {
        [Inject] public EstateShopItem Data { get; set; }

        public override void Execute()
        {
            // Any other item type throws, so only estate-style items use this command.
            if (Data.Type != ShopItemType.Decor
                && Data.Type != ShopItemType.Equipment
                && Data.Type != ShopItemType.SportEquipment)
            {
                throw new Exception($"Can not buy item of type {Data.Type} in this command");
            }
            TryToBuyEquipDecor(Data);
        }

        private void TryToBuyEquipDecor(EstateShopItem item)
        {
            EstateShop.InitPreview(item, OnEquipmentDecorPreviewFinished);
        }

        private void OnEquipmentDecorPreviewFinished(bool accepted)
        {
            if (accepted)
            {
                // A false result leads to the bucks-conversion path, which either confirms or
                // cancels the same pending purchase.
                if (!EstateShop.ConfirmPurchase())
                {
                    BuyWithBucksInsteadOfCurrencies(EstateShop);
                }
            }
            else
            {
                EstateShop.CancelPurchase();
            }
        }
    }
}
