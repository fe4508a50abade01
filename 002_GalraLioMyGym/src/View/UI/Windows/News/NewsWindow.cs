/*
 * The news window: a non-null allNews list from the options goes to the view-model, while the
 * default options leave loading to it.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    public class NewsWindow : Window<NewsWindowViewModel, NewsWindowOptions>
    {
        public override WindowType Type => new NewsWindowType();

        protected override NewsWindowOptions DefaultOptions => new NewsWindowOptions();

        protected override void ParseOptions(NewsWindowOptions opts)
        {
            // The default options leave allNews null, so nothing is pushed here.
            if (opts.allNews == null)
                return;
            ViewModel.UpdateNews(opts.allNews);
        }
    }
}
