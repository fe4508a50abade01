/*
 * A window for the leaderboard view model that loads the current page once the base window has
 * started.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    public class LeaderboardWindow : Window<LeaderboardWindowViewModel>
    {
        public override WindowType Type => new Leaderboard();

        protected override void Start()
        {
            base.Start();
            
            ViewModel.ReloadThis();
        }
    }
}
