/*
 * Pop-up hint window that passes its localization id and alignment to LinaHintViewModel
 * unlocalized, leaving the view model to resolve the text itself.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class LinaHintTutorialWindow : Window<LinaHintViewModel, LinaHintWindowOptions>
    {
        public override WindowType Type => new LinaHint();
        /// <summary>
        /// The default id is non-null, so the view model localizes it instead of showing its
        /// placeholder.
        /// </summary>
        protected override LinaHintWindowOptions DefaultOptions =>
            new LinaHintWindowOptions {LocId = ""};
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        public override bool IsPopUp => true;

        protected override void ParseOptions(LinaHintWindowOptions opts)
        {
            ViewModel.MessageLocId = opts.LocId;
            ViewModel.RightAlignment = opts.RightAlignment;
        }
    }
}
