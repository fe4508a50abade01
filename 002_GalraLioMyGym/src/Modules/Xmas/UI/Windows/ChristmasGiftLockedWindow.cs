/*
 * Maps the options of the locked-gift window onto its view model. A time lock shows the countdown,
 * and a level lock shows the level text. Options with neither lock leave the view model as it was.
 */
using System;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasGiftLockedWindow : Window<ChristmasGiftLockedViewModel, ChristmasGiftLockedWindowOptions>
    {
        public override WindowType Type => new ChristmasGiftsLocked();

        protected override ChristmasGiftLockedWindowOptions DefaultOptions => new ChristmasGiftLockedWindowOptions();

        protected override void ParseOptions(ChristmasGiftLockedWindowOptions opts)
        {
            if (opts.TimeLock != null)
            {
                ViewModel.ShowTimer = true;
                ViewModel.ShowLockedByLevel = false;
                ViewModel.StartTime = opts.TimeLock.Value;
            }

            // This check runs after the time lock. If both are set, the level lock wins and the
            // timer is hidden, though StartTime stays set.
            if (opts.LevelLock != null)
            {
                ViewModel.UnlockLevel = opts.LevelLock.Value;
                ViewModel.ShowLockedByLevel = true;
                ViewModel.ShowTimer = false;
            }
        }
    }

    public class ChristmasGiftLockedWindowOptions : IWindowOptions
    {
        public int? LevelLock { get; set; }
        public DateTime? TimeLock { get; set; }
    }
}
