/*
 * Shop item record holding ids, a name, a prefab name, an estate type, a bank config, a category
 * and a Cost price. GetCategoryString turns the category into a label: four categories map to
 * fixed strings, and any other value falls back to its enum member name.
 */
using GalraLio.MyGym.Data.Estate;
using System;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Data
{
    public class OldShopItemData
    {
        public int idx;
        public int id;

        public string name;

        public string mesh_prefab;
        public EstateType estateTypeData;

        public BankItemConfig BankItemConfig;
        
        /// <summary>
        /// Example: EQUIPMENTS gives "Equipment", and PAINTS gives "Paint"; a numeric value with no
        /// enum member makes Enum.GetName return null.
        /// </summary>
        public string GetCategoryString()
        {
            switch ( category )
            {
                case ShopItemCategory.EQUIPMENTS:
                    return "Equipment";
                case ShopItemCategory.SPORT_EQUIPMENTS:
                    return "SportEquipment";
                case ShopItemCategory.DECORS:
                    return "Decor";
                case ShopItemCategory.PAINTS:
                    return "Paint";
                default:
                    return Enum.GetName( typeof( ShopItemCategory ), category );
            }
        }

        public ShopItemCategory category;
        /// <summary>
        /// Starts as a new Cost, so it is not null before being filled.
        /// </summary>
        public Cost price = new Cost();

    }

}
