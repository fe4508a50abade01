/*
 * Declares the static events that gameplay code raises and that achievement progress can listen
 * to. Each event class derives from StaticEvent, with its own nested Delegate as the first generic
 * argument and that delegate's parameter types after it, in the same order. Events with no payload
 * pass only the delegate type. MakeJuice, HarvestFruits, BuySportResource and EquipDecorPurchase
 * carry the juice, fruit, shop item or estate type involved.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Achievements
{
    public class EquipDecorPurchase : StaticEvent<EquipDecorPurchase.Delegate, EstateType>
    {
        public delegate void Delegate(EstateType estateType);
    }

    /// <summary>
    /// Carries the number of coins earned as an int.
    /// </summary>
    public class EarnCoins : StaticEvent<EarnCoins.Delegate, int>
    {
        public delegate void Delegate(int coins);
    }

    public class CompleteDailyActivity : StaticEvent<CompleteDailyActivity.Delegate>
    {
        public delegate void Delegate();
    }

    public class GetDailyBonus : StaticEvent<GetDailyBonus.Delegate>
    {
        public delegate void Delegate();
    }

    public class TrainVisitor : StaticEvent<TrainVisitor.Delegate>
    {
        public delegate void Delegate();
    }

    public class WatchAd : StaticEvent<WatchAd.Delegate>
    {
        public delegate void Delegate();
    }

    public class CompleteLaneQuest : StaticEvent<CompleteLaneQuest.Delegate>
    {
        public delegate void Delegate();
    }

    public class BuySportsman : StaticEvent<BuySportsman.Delegate>
    {
        public delegate void Delegate();
    }

    public class SellSportsman : StaticEvent<SellSportsman.Delegate>
    {
        public delegate void Delegate();
    }

    public class BuySportResource : StaticEvent<BuySportResource.Delegate, SportResourceShopItem>
    {
        public delegate void Delegate(SportResourceShopItem item);
    }

    public class MakeJuice : StaticEvent<MakeJuice.Delegate, StorableType>
    {
        public delegate void Delegate(StorableType juice);
    }

    /// <summary>
    /// Carries the fruit type and the harvested count, in that order, matching the generic
    /// arguments.
    /// </summary>
    public class HarvestFruits : StaticEvent<HarvestFruits.Delegate, StorableType, int>
    {
        public delegate void Delegate(StorableType fruit, int count);
    }

    public class CompleteJuiceQuest : StaticEvent<CompleteJuiceQuest.Delegate>
    {
        public delegate void Delegate();
    }
}
