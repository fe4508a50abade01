/*
 * Window for the terms-of-use screen. It shows on the global UI without a tween and passes the
 * acceptance callback on. It also wires the view model's text requests to the child legal text
 * pop-up, which GetComponentInChildren(true) finds even when inactive. Background clicks are
 * ignored, so the terms cannot be dismissed without accepting.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class TermsOfUseWindow : Window<TermsOfUseWindowViewModel, TermsOfUseWindowOptions>
    {
        public override WindowType Type => new WindowTypes.TermsOfUse();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        public override bool ShowOnGlobalUi => true;
        protected override TermsOfUseWindowOptions DefaultOptions => new TermsOfUseWindowOptions();

        protected override void Awake()
        {
            base.Awake();
            // The terms of use and the privacy policy are shown in the window's legal text pop-up.
            ViewModel.LegalTextRequested += GetComponentInChildren<LegalTextPopUpViewModel>(true).ShowText;
        }

        protected override void ParseOptions(TermsOfUseWindowOptions opts)
        {
            ViewModel.OnTermsAccepted = opts.OnAccepted;
        }

        public override void OnBackgroundClick()
        {
        }
    }
}
