/*
 * Generic presenter bases that link a view to its logic object and share purchase prompts. The
 * two-parameter version gets its logic by injection, calls logic.Prepare with itself in Start, and
 * tells the logic when it is destroyed. Both versions offer a sportsmen purchase prompt. It prices
 * the requested sportsmen, fills the confirm-with-bucks window, and on confirm reports success or
 * failure by whether the profile can spend that cost. Opening the shop from the prompt either
 * shows the sports agency buy tab and brings the presenter's view back when the agency hides, or
 * shows an unlock message.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using strange.extensions.mediation.impl;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Presentation.Base
{
    /// <summary>
    /// The constraints make the presenter and logic types refer to each other, so the presenter can
    /// hand itself to its logic as TPresenter.
    /// </summary>
    public class BasePresenter<TPresenter, TLogic> : BasePresenter, IPresenter<TLogic, TPresenter>
        where TPresenter : class, IPresenter<TLogic, TPresenter>
        where TLogic : ILogic<TLogic, TPresenter>
    {
        [Inject, NotNull] public TLogic logic { get; set; }

        [Inject] public IRewarder Rewarder { get; set; }

        /// <summary>
        /// Shorthand that builds a one-item list holding one sportsman of the given type.
        /// </summary>
        public void EvaluateSportsmenPurchase(SportsmanType type, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel = null)
        {
            SportsmanCostUnit[] list = new[]
            {
                new SportsmanCostUnit
                {
                    sportsmanType = type,
                    count = 1
                }
            };
            EvaluateSportsmenPurchase(list, onSuccess, onFail, onCancel);
        }

        protected override void Start()
        {
            base.Start();
            // The "as" cast gives null if the runtime type is not TPresenter.
            logic.Prepare(this as TPresenter);
        }

        /// <summary>
        /// Replaces the injected logic with the one passed in.
        /// </summary>
        public virtual void Subscribe(TLogic logic)
        {
            this.logic = logic;
        }

        public virtual void Unsubscribe(TLogic logic) { }

        protected override void OnDestroy()
        {
            // The null check covers a presenter destroyed before logic was set. The cast through
            // object lets this generic instance be converted to TPresenter.
            logic?.OnPresenterDestroyed((TPresenter) (object) this);
            base.OnDestroy();
        }

        public void EvaluateSportsmenPurchase(
            SportsmanCostUnit[] list, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
        {
            // This check gates the whole prompt. If logic is not a LogicComponent, nothing is
            // shown and no callback ever runs.
            LogicComponent logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var confirmWithBucks = gui.confirmWithBucks;
            var sportsmanCost = LogicSportsmen.GetSportsmanCost(list);
            // The window receives the requested sportsmen and the combined cost value from
            // LogicSportsmen.
            confirmWithBucks.OnNeedSportsmen(list, sportsmanCost.value);
            // Opening the shop always ends with onCancel, whether the agency opened or the unlock
            // message was shown. Leaving for the shop is therefore reported to the caller as
            // cancelling this purchase.
            confirmWithBucks.OnOpenShop = () =>
            {
                var feature = Binder.GetInstance<LogicSportAgency>().CanUseMyFeature;
                if (feature.CanUse)
                {
                    gui.sportsmenAgency.ShowBuyTab();
                    // When the agency hides, GoBackToMyView brings this presenter's view back and
                    // removes this listener again.
                    gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
                }
                else
                {
                    gui.confirmWnd.OnCustom(
                        Loc.Get("sportAgencyUnlockHeader"),
                        Loc.Get("sportAgencyUnlockLVL", feature.Level), null, false, null, -1, null);
                }

                onCancel?.Invoke();
            };

            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            // The confirm step only checks that the profile can spend the cost and spends nothing
            // itself; any spending is left to onSuccess, which receives the cost.
            confirmWithBucks.OnConfirm = () =>
            {
                if (playerProfile.CanSpend(sportsmanCost.ToItemPrice()))
                    onSuccess?.Invoke(sportsmanCost);
                else
                    onFail?.Invoke(sportsmanCost);
            };
        }

        /// <summary>
        /// Offers to buy the missing coins with bucks. The bucks price is
        /// CurrencyExchange.CoinsToFitBucks applied to the coin value.
        /// </summary>
        [Obsolete]
        public void BuyCoinsForBucks(
            Cost cost,
            SpendingInfo info,
            Action onSuccess,
            Action onCancel = null)
        {
            var confirmWithBucks = gui.confirmWithBucks;
            LogicComponent logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            Cost bucksPrice = new Cost
            {
                type = Cost.CostType.BucksOnly,
                value = CurrencyExchange.CoinsToFitBucks(cost.value),
            };
            
            confirmWithBucks.OnNeedResources2(cost.ToItemPrice(), bucksPrice.value, false, true);
            confirmWithBucks.OnOpenShop = () =>
            {
                // Opening the bank on the coins tab is reported to the caller as a cancel and is
                // also logged as an analytics event.
                WindowWithOptionsRequest.Dispatch(new WindowTypes.Bank(),
                    new BankWindowOptions {Currency = CurrencyType.Coins});
                Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
                onCancel?.Invoke();
            };

            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            confirmWithBucks.OnConfirm = () =>
            {
                // SpendMoney both checks and spends. Only when it succeeds are the coins granted,
                // as a reward tagged "BuyWithBucks", and onSuccess called; otherwise onCancel
                // runs.
                if (playerProfile.SpendMoney(bucksPrice.ToItemPrice(), info))
                {
                    Rewarder.GiveReward(new RewardOptions
                    {
                        Reward = new CurrencyReward(cost.value.Of<Coins>(), new SpendingInfo(info.ItemType, "BuyWithBucks")),
                        Explosion = OptionalPosition.Empty,
                        Particles = OptionalPosition.Empty
                    });
                    
                    onSuccess.Invoke();
                }
                else 
                {
                    onCancel?.Invoke();
                }
            };
            // Closing the window without confirming also leads to onCancel.
            confirmWithBucks.OnCancel = onCancel;
        }

        protected virtual void GoBackToMyView()
        {
            LogicComponent logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            
            // GetView returns null unless a subclass overrides it; in that case only an error is
            // logged here.
            var myView = GetView();
            if (myView != null)
            {
                // The listener is removed from the agency window it was added to, so it fires
                // only once per registration.
                gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);
                // The view is shown later, through the logic component's DelayedInvoke, and only
                // if no window is current by then, so it does not cover a window opened in the
                // meantime.
                logicFacade.DelayedInvoke(() =>
                {
                    if (gui.windows.GetCurrentType().IsNot<NoWindow>())
                        return;
                    
                    myView.Show();
                });
            }
            else
            {
                Debug.LogError("Can\'t execute GoBackToMyView(), View() == null, this = " +
                               GetType());
            }
        }

        protected virtual UIBaseView GetView()
        {
            return null;
        }

        /// <summary>
        /// Runs the action after the given number of seconds on this presenter's coroutine; a delay
        /// of zero or less waits one frame instead. A coroutine stops with its GameObject, so the
        /// action is dropped if the presenter is destroyed first.
        /// </summary>
        public void DelayedInvoke(Action action, float delay = 0)
        {
            StartCoroutine(DelayedInvokeCoroutine(action, delay));
        }

        IEnumerator DelayedInvokeCoroutine(Action action, float delay)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            else
                yield return null;

            action?.Invoke();
        }
    }

    /// <summary>
    /// A variant whose logic is a public field and is not injected. It does not override Start or
    /// OnDestroy, and its Subscribe does nothing, so this class itself never prepares or notifies
    /// the logic.
    /// </summary>
    public class BasePresenter<TLogic> : BasePresenter where TLogic : class
    {
        public TLogic logic;

        public void EvaluateSportsmenPurchase(
            SportsmanType type, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
        {
            SportsmanCostUnit[] list = new[]
            {
                new SportsmanCostUnit
                {
                    sportsmanType = type,
                    count = 1
                }
            };
            EvaluateSportsmenPurchase(list, onSuccess, onFail, onCancel);
        }

        public virtual void Subscribe(TLogic logic)
        {
        }

        /// <summary>
        /// Follows the same flow as the two-parameter version's list overload, including the
        /// LogicComponent gate and the onCancel reply when the shop is opened.
        /// </summary>
        public void EvaluateSportsmenPurchase(
            SportsmanCostUnit[] list, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
        {
            var confirmWithBucks = gui.confirmWithBucks;
            LogicComponent logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            
            var confirmWin = gui.confirmWithBucks;
            var sportsmanCost = LogicSportsmen.GetSportsmanCost(list);
            confirmWin.OnNeedSportsmen(list, sportsmanCost.value);
            confirmWin.OnOpenShop = () =>
            {
                var feature = Binder.GetInstance<LogicSportAgency>().CanUseMyFeature;
                if (feature.CanUse)
                {
                    gui.sportsmenAgency.ShowBuyTab();
                    gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
                }
                else
                {
                    gui.confirmWnd.OnCustom(
                        Loc.Get("sportAgencyUnlockHeader"),
                        Loc.Get("sportAgencyUnlockLVL", feature.Level), null, false, null, -1, null);
                }

                onCancel?.Invoke();
            };
            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            confirmWin.OnConfirm = () =>
            {
                if (playerProfile.CanSpend(sportsmanCost.ToItemPrice()))
                    onSuccess?.Invoke(sportsmanCost);
                else
                    onFail?.Invoke(sportsmanCost);
            };
        }

        protected virtual void GoBackToMyView()
        {
            LogicComponent logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var myView = GetView();
            if (myView != null)
            {
                gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);
                logicFacade.DelayedInvoke(() =>
                {
                    // Shows the view only when the current window type is NoWindow, the same
                    // condition the other version checks with its early return.
                    if (gui.windows.GetCurrentType().Is<NoWindow>())
                        myView.Show();
                });
            }
            else
            {
                Debug.LogError("Can\'t execute GoBackToMyView(), View() == null, this = " +
                               GetType());
            }
        }

        protected virtual UIBaseView GetView()
        {
            return null;
        }
    }
}
