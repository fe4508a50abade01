/*
 * Pop-up window that hosts ModalDialogViewModel and leaves other windows open when it shows or
 * hides. ParseOptions copies the request and callbacks into the view model. BeforeClose runs the
 * cancel callback when the window closes without a choice having been made.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    public class ModalDialogWindow : Window<ModalDialogViewModel, ModalDialogOptions>
    {
        public override WindowType Type => new WindowTypes.ModalDialog();
        public override bool IsPopUp => true;
        public override bool CloseAllOnHide => false;
        public override bool CloseAllOnShow => false;

        protected override ModalDialogOptions DefaultOptions
        {
            get { return new ModalDialogOptions() {Request =  DialogRequest.Default}; }
        }

        protected override void ParseOptions(ModalDialogOptions opts)
        {
            ViewModel.Request = opts.Request;
            ViewModel.OnConfirm = opts.OnConfirm;
            // The cancel callback is passed on only when the dialog shows a cancel button.
            if (opts.Request.ShowCancel)
            {
                ViewModel.OnCancel = opts.OnCancel;
            }
        }

        public override void BeforeClose()
        {
            // Closing without Confirm or Cancel counts as a cancel.
            if (!ViewModel.ActionChosen)
            {
                ViewModel.OnCancel?.Invoke();
            }
        }
    }
}
