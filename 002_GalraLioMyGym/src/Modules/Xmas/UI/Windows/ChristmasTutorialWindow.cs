/*
 * Opens a tutorial window whose message and button text come straight from its options. Values
 * left unset pass through as null. Background clicks are overridden to do nothing, so the
 * background does not close the window.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public sealed class ChristmasTutorialWindow : Window<ChristmasTutorialWindowViewModel,
        ChristmasTutorialWindowOptions>
    {
        public override WindowType Type => new ChristmasTutorial();

        protected override ChristmasTutorialWindowOptions DefaultOptions => new ChristmasTutorialWindowOptions();

        protected override void ParseOptions(ChristmasTutorialWindowOptions opts)
        {
            ViewModel.Message = opts.Message;
            ViewModel.ButtonText = opts.ButtonText;
        }

        public override void OnBackgroundClick() { } //disable close by background click
    }

    public sealed class ChristmasTutorialWindowOptions : IWindowOptions
    {
        public string Message { get; set; }
        public string ButtonText { get; set; }
    }
}
