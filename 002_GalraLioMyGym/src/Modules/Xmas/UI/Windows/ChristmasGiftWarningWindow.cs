/*
 * Opens the gift warning window and hands the option's reason to the view model, whose Reason
 * setter picks the message text. The default options carry the default WarningReason value.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasGiftWarningWindow : Window<ChristmasGiftWarningWindowViewModel, ChristmasGiftWarningWindowOptions>
    {
        public override WindowType Type => new ChristmasGiftsWarning();

        protected override ChristmasGiftWarningWindowOptions DefaultOptions => new ChristmasGiftWarningWindowOptions();

        protected override void ParseOptions(ChristmasGiftWarningWindowOptions opts)
        {
            ViewModel.Reason = opts.Reason;
        }
    }

    public class ChristmasGiftWarningWindowOptions : IWindowOptions
    {
        public WarningReason Reason { get; set; }
    }
}
