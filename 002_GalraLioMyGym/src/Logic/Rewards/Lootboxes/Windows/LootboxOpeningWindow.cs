/*
 * Defines the window shown while a lootbox opens: a type marker, options that carry the tapped
 * lootbox view and a fade flag, and the window class that hands both to its view model. Tweening
 * is turned off with notUsed, and the default options hold no view.
 */
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
    public class LootboxOpeningWindow : Window<LootboxOpeningWindowViewModel, LootboxOpeningWindowOptions>
    {
        public override WindowType Type => new LootboxOpeningWindowType();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        protected override LootboxOpeningWindowOptions DefaultOptions => new LootboxOpeningWindowOptions();

        protected override void ParseOptions(LootboxOpeningWindowOptions opts)
        {
            ViewModel.Init(opts.View);
            ViewModel.FadeBackOnStart = opts.FadeBackOnStart;
        }
    }

    public class LootboxOpeningWindowType : WindowType
    {
    }

    public class LootboxOpeningWindowOptions : IWindowOptions
    {
        public LootboxView View { get; set; }
        public bool FadeBackOnStart { get; set; }
    }
}
