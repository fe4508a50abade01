using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Signals;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The player profile presenter as other presenters and views see it: level, experience,
    /// money, storage and whether a price can be paid.
    /// </summary>
    public interface IPlayerProfileInteractionProvider
    {
        int level { get; }
        Cost levelUpReward { get; }
        int experience { get; }
        int coins { get; }
        int fitBucks { get; }
        IStorage storage { get; }

        event LevelUpEvent onLevelUp;

        bool CanSpend(ItemPrice cost);
        ItemPrice GetShortageCost(ItemPrice cost);
        void WarnStorageIsFull(bool showWarningFirst);
    }
}
