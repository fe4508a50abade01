/*
 * Shows the purchase result window. With an item in its options, it reports the finished
 * transaction to the view model; otherwise it waits for the transaction to end. It invokes the
 * caller's close action when it closes.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class InAppSuccessfulWindow : Window<InAppSuccessfulWindowViewModel, InAppWindowOptions>
    {
        private Action optsOnCloseAction;

        public override WindowType Type => new InApp();

        protected override InAppWindowOptions DefaultOptions => new InAppWindowOptions();

        protected override void ParseOptions(InAppWindowOptions opts)
        {
            optsOnCloseAction = opts.OnCloseAction;
            if (opts.Item != null)
                ViewModel.OnTransactionComplete(opts.Item);
            else
                ViewModel.WaitForTransactionEnd();
        }

        public override void BeforeClose()
        {
            base.BeforeClose();
            optsOnCloseAction?.Invoke();
        }

        public override void OnBackgroundClick()
        {
            // Background taps do nothing while the view model reports that the window can't close
            // yet.
            if (!ViewModel.CanCloseWindow)
                return;

            ViewModel.CloseWindow();
        }
    }
}
