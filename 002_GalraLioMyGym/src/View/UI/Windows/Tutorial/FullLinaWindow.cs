/*
 * Pop-up window that copies its options into FullLinaViewModel, localizing the message id and
 * optionally switching the HUD into modal mode.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class FullLinaWindow : Window<FullLinaViewModel, FullLinaWindowOptions>
    {
        /// <summary>
        /// A new window type instance is created on each read.
        /// </summary>
        public override WindowType Type => new Welcome();
        public override bool IsPopUp => true;

        protected override FullLinaWindowOptions DefaultOptions => new FullLinaWindowOptions();

        protected override void ParseOptions(FullLinaWindowOptions opts)
        {
            ViewModel.IsWelcomeWindow = opts.IsWelcomeWindow;
            ViewModel.Message = Loc.Get(opts.TextLocId);
            ViewModel.CloseButtonVisible = opts.ShowCloseButton;
            // Only ever turns modal mode on; nothing here resets it when ShowBackground is false.
            if (opts.ShowBackground)
            {
                guiRoot.hud.modalMode = true;
            }
        }
    }
}
