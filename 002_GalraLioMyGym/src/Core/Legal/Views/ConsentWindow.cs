/*
 * Window for the legal consent screen. It shows on the global UI without a tween and passes the
 * caller's result callback into the view model. Background clicks are ignored, so the user must
 * pick an option.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class ConsentWindow : Window<ConsentWindowViewModel, ConsentWindowOptions>
    {
        public override WindowType Type => new WindowTypes.LegalConsent();
        protected override ConsentWindowOptions DefaultOptions => new ConsentWindowOptions();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        public override bool ShowOnGlobalUi => true;

        protected override void ParseOptions(ConsentWindowOptions opts)
        {
            ViewModel.Callback = opts.ResultCallback;
        }

        public override void OnBackgroundClick()
        {
        }
    }
}
