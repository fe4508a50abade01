/*
 * Asks the resource behind the view model to skip its wait and clears the lock only when the
 * result is Skipped.
 */
using SkipLogic = GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToSkipSportResourceCommand: strange.extensions.command.impl.Command
    {
        [Inject] public SportResourcesShopItemViewModel ViewModel { get; set; }
        
        /// <summary>
        /// Execute is async void, so it returns at the await and the lock changes later, when the
        /// skip completes.
        /// </summary>
        public override async void Execute()
        {
            var skipped = await ViewModel.Data.TrySkipAsync();
            if (skipped == SkipLogic.SkipResult.Skipped)
            {
                ViewModel.Lock = new NoLock();
            }
        }
    }
}
