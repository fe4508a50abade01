/*
 * Carries a dialog request and its confirm and cancel callbacks to ModalDialogWindow.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
	public class ModalDialogOptions : IWindowOptions
	{
        public DialogRequest Request { get; set; }
        public Action OnConfirm { get; set; }
        public Action OnCancel { get; set; }
    }
}
