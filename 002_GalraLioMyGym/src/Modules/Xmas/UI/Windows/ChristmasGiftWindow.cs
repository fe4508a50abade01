/*
 * Opens the gift-unpacking window. The options' gift count, ten by default, becomes both the total
 * and the remaining count and is copied into the PlayMaker state machine's GiftMax variable.
 * SetupDone is then sent.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasGiftWindow : Window<ChristmasGiftWindowViewModel, ChristmasGiftWindowOptions>
    {
        public PlayMakerFSM WindowFsm;
        public override WindowType Type => new ChristmasGift();

        protected override ChristmasGiftWindowOptions DefaultOptions => new ChristmasGiftWindowOptions {GiftCount = 10};

        protected override void ParseOptions(ChristmasGiftWindowOptions opts)
        {
            ViewModel.GiftsLeft = ViewModel.GiftCount = opts.GiftCount;
            WindowFsm.FsmVariables.GetFsmInt("GiftMax").Value = opts.GiftCount;
            WindowFsm.SendEvent("SetupDone");
            // Runs after the state machine is set up. The view model reports analytics only for a
            // positive count.
            ViewModel.OnWindowOpening();
        }
    }

    public class ChristmasGiftWindowOptions : IWindowOptions
    {
        public int GiftCount { get; set; }
    }
}
