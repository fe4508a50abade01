/*
 * Describes the content and behaviour of one modal dialog. ModalDialog fills these in for each
 * situation, and ModalDialogViewModel exposes their fields to the view.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    public class DialogRequest
    {
        public string Header { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The icon is shown unless a request turns it off; every other flag starts false.
        /// </summary>
        public bool ShowIcon { get; set; } = true;
        public bool ShowCancel { get; set; }
        public Sprite Icon { get; set; }
        /// <summary>
        /// Values above zero show an energy row, formatted as "+N".
        /// </summary>
        public int EnergyValue { get; set; }
        public IPersonView Portrait { get; set; }
        public ItemPrice Price { get; set; }
        public bool ShowFloorBrush { get; set; }
        public bool ShowWallBrush { get; set; }
        public BackgroundClickAction BackgroundClickAction { get; set; }
        public string ConfirmText { get; set; }

        /// <summary>
        /// One shared instance, used as the window's default request and the view model's starting
        /// request; Price is filled so price bindings always have a value.
        /// </summary>
        public static DialogRequest Default = new DialogRequest
        {
            Header = "",
            Message = "",
            ConfirmText = "",
            Price = ItemPrice.Default
        };
    }
}
