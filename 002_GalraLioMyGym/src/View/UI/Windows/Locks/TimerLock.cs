/*
 * Lock for items gated by a running timer. It always reports itself as time-locked. Its skip price
 * comes from the skippable's cost converted with FitBucks, or 0 when no cost exists. It shows the
 * remaining time as formatted text. It stays locked only while the shop still holds a timer for
 * the item as a sport resource.
 */
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class TimerLock : Lock
    {
        public override bool IsLockedByTime => true;
        public override int SkipPrice => Skippable.SkipCost?.FitBucks()?.Amount ?? 0;

        private ISkippable _skippable;
        public ISkippable Skippable
        {
            get => _skippable;
            // Raising SkipPrice and TimeTillUnlock here lets bound views refresh both derived
            // values when the skippable is swapped.
            private set
            {
                _skippable = value;
                OnPropertyChanged(nameof(SkipPrice));
                OnPropertyChanged(nameof(TimeTillUnlock));
                OnPropertyChanged(nameof(Skippable));
            }
        }

        [Binding]
        public override string TimeTillUnlock => PrintHelper.GetTimeString(Skippable.TimeLeft);

        public TimerLock(ISkippable skippable) => Skippable = skippable;

        public override bool StillLocked(ShopItem item, ShoppingProvider shop)
        {
            return item is SportResourceShopItem r && shop.GetTimerForItem(r) != null;
        }
    }
}
