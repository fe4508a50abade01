/*
 * One CSV row of equipment upgrade data, giving the unlock level and the coin and platinum cost.
 * Rows are looked up by Key, a pair of estate type id and upgrade level.
 */
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;

namespace GalraLio.MyGym.Data.Estate.Upgrades
{
    public class EquipmentUpgradeInfo
    {
        [CSVName("Unlock Level")]
        public int unlockLevel;

        [CSVName("Coins Cost")]
        public int costAmount;

        [CSVName("Platinum Cost")]
        public int resourceCost;

        /// <summary>
        /// Builds a new ItemPrice on each read and adds only positive amounts. For example, 500
        /// coins and 0 platinum give a single Coins entry, and zero for both gives an empty price.
        /// </summary>
        public ItemPrice Price
        {
            get
            {
                ItemPrice itemPrice = new ItemPrice();

                if (costAmount > 0)
                {
                    itemPrice.Currencies.Add(new Coins(costAmount));
                }

                if (resourceCost > 0)
                {
                    itemPrice.Currencies.Add(resourceCost.Of<Platinum>());
                }

                return itemPrice;
            }
        }

        public struct Key
        {
            [CSVName("Estate Type Id")]
            public int estateTypeId;

            [CSVName("Upgrade Level")]
            public int upgradeLevel;

            public Key(int estateTypeId, int upgradeLevel)
            {
                this.estateTypeId = estateTypeId;
                this.upgradeLevel = upgradeLevel;
            }

            public override bool Equals(object obj)
            {
                return obj is Key && (Key) obj == this;
            }

            public override string ToString()
            {
                return $"{estateTypeId}:{upgradeLevel}";
            }

            /// <summary>
            /// An int hashes to its own value, so swapped pairs such as 3:5 and 5:3 share a hash,
            /// but == still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return estateTypeId.GetHashCode() ^ upgradeLevel.GetHashCode();
            }

            public static bool operator ==(Key p1, Key p2)
            {
                return p1.estateTypeId == p2.estateTypeId && p1.upgradeLevel == p2.upgradeLevel;
            }

            public static bool operator !=(Key p1, Key p2)
            {
                return (p1.estateTypeId != p2.estateTypeId) || !(p1.upgradeLevel == p2.upgradeLevel);
            }
        }
    }
}
