/*
 * Pop-up hint window that localizes the header and message ids from its options into
 * LinaModalHintViewModel and sets OK button visibility.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class LinaModalHintWindow : Window<LinaModalHintViewModel, LinaModalHintWindowOptions>
    {
        public override WindowType Type => new LinaModalHint();

        public override bool IsPopUp => true;

        protected override LinaModalHintWindowOptions DefaultOptions =>
            new LinaModalHintWindowOptions();

        protected override void ParseOptions(LinaModalHintWindowOptions opts)
        {
            // Modal mode is switched on before the text is assigned and is never switched off
            // here.
            if (opts.ModalMode)
            {
                guiRoot.hud.modalMode = true;
            }
            ViewModel.Header = Loc.Get(opts.HeaderLocId);
            ViewModel.Message = Loc.Get(opts.MessageLocId);
            ViewModel.ShowOkButton = opts.ShowOkButton;
        }
    }
}
