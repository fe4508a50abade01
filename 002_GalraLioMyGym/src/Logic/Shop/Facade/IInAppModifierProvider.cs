using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Adjusts the rewards of a bank pack.
    /// </summary>
    public interface IInAppModifierProvider
    {
        List<ICurrency> GetModifierCurrency(BankShopItem item, List<ICurrency> currentRewards);
    }
}
