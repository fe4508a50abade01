/*
 * Abstract player profile presenter. Coin and fit-buck balances are read from the injected wallet.
 * Level, level-up reward, experience, spend checks and shortage prices are forwarded to the logic
 * object through explicit IPlayerProfileInteractionProvider members, so callers reach them only
 * through that interface. Storage and the storage-full warning are hooks: here storage returns
 * null and the warning does nothing, and subclasses override both. OnStorageIsFullEvent passes its
 * flag on to WarnStorageIsFull. OnLevelUp raises onLevelUp and then plays the level-up sound.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Presentation.Signals;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Presentation.Facades
{
    public abstract class PresentationPlayerProfileBase : BasePresenter<IPresentationPlayerProfile, ILogicPlayerProfile>, IPresentationPlayerProfile, IPlayerProfileInteractionProvider
    {
        [Inject]
        public ResetAccount ResetAccount { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        public event LevelUpEvent onLevelUp;
        /// <summary>
        /// The balance is read from the wallet on every access and is never cached, so it matches
        /// the wallet at the moment of the read.
        /// </summary>
        public int coins { get { return Wallet.GetAmountOf(CurrencyType.Coins); } }
        public int fitBucks { get { return Wallet.GetAmountOf(CurrencyType.FitBucks); } }
        /// <summary>
        /// These explicit interface members exist only when the presenter is typed as
        /// IPlayerProfileInteractionProvider, and each one reads the logic object live.
        /// </summary>
        int IPlayerProfileInteractionProvider.level { get { return logic.level; } }
        Cost IPlayerProfileInteractionProvider.levelUpReward { get { return logic.levelUpReward; } }
        int IPlayerProfileInteractionProvider.experience { get { return logic.experience; } }

        /// <summary>
        /// PresentationPlayerProfileGame overrides this with its injected storage, so code that
        /// reaches a base instance without that override sees null.
        /// </summary>
        public virtual IStorage storage { get { return null; } }

        internal void OnPlayerProfileUpdatedEvent()
        {

        }

        public void OnStorageIsFullEvent(bool showWarningFirst)
        {
            WarnStorageIsFull(showWarningFirst);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        bool IPlayerProfileInteractionProvider.CanSpend(ItemPrice cost)
        {
            return logic.CanSpend(cost);
        }
        /// <summary>
        /// The interface name and the logic name differ here; the result is whatever the logic's
        /// GetPriceShortage returns for this cost.
        /// </summary>
        ItemPrice IPlayerProfileInteractionProvider.GetShortageCost(ItemPrice cost)
        {
            return logic.GetPriceShortage(cost);
        }

        /// <summary>
        /// Does nothing by default, so a storage-full event has no visible effect unless a subclass
        /// overrides this.
        /// </summary>
        public virtual void WarnStorageIsFull(bool showWarningFirst)
        {
            return;
        }

        private void OnLevelUp(int level)
        {
            // The event is null when nobody has subscribed, hence the check; the sound plays
            // either way.
            if (onLevelUp != null)
                onLevelUp(level);
            Sound.instance.LevelUp();
        }
    }
}
