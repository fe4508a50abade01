/*
 * Turns dialog requests into awaitable yes or no answers. AskUser dispatches the modal dialog
 * window with callbacks that complete a TaskCompletionSource: true on confirm and false on cancel.
 * The other methods build localized requests for specific situations and return AskUser's result.
 * ProposeToBuyWithBucks dispatches its own window but follows the same pattern. Each returned task
 * finishes only when the window invokes one of its callbacks.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    public class ModalDialog:IModalDialog
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }


        public Task<bool> AskUser(DialogRequest request)
        {
            // The task completes only when the window invokes one of these callbacks.
            var tcs = new TaskCompletionSource<bool>();

            WindowWithOptionsRequest.Dispatch(
                        new WindowTypes.ModalDialog(),
                        new ModalDialogOptions()
                        {
                            Request = request,
                            OnConfirm = () => { tcs.SetResult(true); },
                            OnCancel = () => { tcs.SetResult(false); }
                        });

            return tcs.Task;
        }

        /// <summary>
        /// The sprite is awaited before AskUser, so the dialog opens only after it has loaded. The
        /// two brush flags are complementary: an item with ShowWallPreview shows the wall brush,
        /// any other item shows the floor brush.
        /// </summary>
        public async Task<bool> ProposeToBuyItem(InteriorShopItem shopItem)
        {
            var request = new DialogRequest
            {
                Header = Loc.Get("confirmDoYouLikeColors"),
                Message = Loc.Get("confirmletsPaintGym"),
                Icon = await shopItem.GetSprite(),
                ShowCancel = true,
                Price = shopItem.Price,
                ShowFloorBrush = !shopItem.ShowWallPreview,
                ShowWallBrush = shopItem.ShowWallPreview
            };

            var userIsAgree = await AskUser(request);
            
            return userIsAgree;
        }

        /// <summary>
        /// The shortage list and the bucks price go to a separate window; that window's confirm and
        /// cancel complete the task with true or false.
        /// </summary>
        public Task<bool> ProposeToBuyWithBucks(System.Collections.Generic.List<ICurrency> shortage, int price)
        {
            var tcs = new TaskCompletionSource<bool>();

            WindowWithOptionsRequest.Dispatch(
                        new WindowTypes.BuyWithBucks(),
                        new BuyWithBucksWindowOptions()
                        {
                            Shortage = shortage, 
                            FitBucksAmount = price, 
                            OnConfirm = () => { tcs.SetResult(true); }, 
                            OnCancel = () => { tcs.SetResult(false); }
                        });

            return tcs.Task;
        }

        /// <summary>
        /// The icon is looked up by the equipment's locNameId.
        /// </summary>
        public async Task<bool> ProposeToBuyEquipForTrainer(EstateType equipment)
        {
            var request = new DialogRequest
            {
                Header = Loc.Get("msgEquipForTrainHeader"),
                Message = Loc.Get("msgEquipForTrainMessage"),
                Icon = ResourcesProvider.GetEquipmentIcon(equipment.locNameId),
                ConfirmText = Loc.Get("idOk"),
                ShowCancel = true
            };
            var userIsAgree = await AskUser(request);
            
            return userIsAgree;
        }

        public async Task<bool> WarningAboutPersonalDataConsentRevoke()
        {
            var request = new DialogRequest
            {
                Header = Loc.Get("msgRevokeAccessWarningHeader"),
                Message = Loc.Get("msgRevokeAccessWarningMessage"),
                Icon = Icons.General.Warning,
                ConfirmText = Loc.Get("idRevoke"),
                ShowCancel = true
            };
            var userIsAgree = await AskUser(request);
            
            return userIsAgree;
        }

        /// <summary>
        /// Both texts come from keys built by suffix; for example, messageId "intro" reads
        /// "introMessage" and "introHeader". With no cancel button and a background click counting
        /// as OK, the only choice offered is confirm.
        /// </summary>
        public async Task<bool> AskAsGymPerson(string messageId, IPersonView person)
        {
            var request = new DialogRequest
            {
                Message = Loc.Get(messageId + "Message"),
                Header = Loc.Get(messageId + "Header"),
                ShowIcon = false,
                Portrait = person,
                ConfirmText = Loc.Get("idOk"),
                ShowCancel = false,
                BackgroundClickAction = BackgroundClickAction.Ok
            };
            
            var userIsAgree = await AskUser(request);
            return userIsAgree;
        }

        /// <summary>
        /// No Message is set, so the text is null; the energy amount is shown instead, and a
        /// background click cancels.
        /// </summary>
        public async Task<bool> AskForEnergyRestore(int energyAmount, ItemPrice price)
        {
            var request = new DialogRequest
            {
                Header = Loc.Get("msgRestoreEnergyHeader"),
                EnergyValue = energyAmount,
                Price = price,
                Icon = Icons.General.Energy,
                ShowCancel = true,
                BackgroundClickAction = BackgroundClickAction.Cancel
            };

            var userIsAgree = await AskUser(request);
            return userIsAgree;
        }
    }
}
