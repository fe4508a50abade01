using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    /// <summary>
    /// Modal questions to the player; each task ends with the player's answer (true for yes).
    /// </summary>
    public interface IModalDialog
    {
        Task<bool> AskUser(DialogRequest request);
        Task<bool> ProposeToBuyItem(InteriorShopItem shopItem);
        Task<bool> ProposeToBuyWithBucks(List<ICurrency> shortage, int price);
        Task<bool> ProposeToBuyEquipForTrainer(EstateType equipment);
        Task<bool> WarningAboutPersonalDataConsentRevoke();
        Task<bool> AskAsGymPerson(string messageId, IPersonView person);
        Task<bool> AskForEnergyRestore(int energyAmount, ItemPrice price);
    }
}
