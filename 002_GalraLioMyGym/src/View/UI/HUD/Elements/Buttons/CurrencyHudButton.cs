/*
 * HUD button that opens the bank window preset to the currency set in the inspector, logging an
 * analytics event first. The window options are built once in Start from the serialized currency.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Core.Analytics;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class CurrencyHudButton : HudWindowOpener
    {
        [Inject]
        public IAnalytics Analytics { get; set; }

        [UsedImplicitly, EditorAssigned, SerializeField]
        protected CurrencyType currency;

        public override WindowType Type
        {
            // A new Bank window type is created on every read.
            get { return new Bank(); }
        }

        public CurrencyType Currency
        {
            get { return currency; }
        }

        protected override void Start()
        {
            base.Start();
            Options = new BankWindowOptions() { Currency = currency };
        }

        protected override void OnClick()
        {
            Analytics.DetailedGameEvent("Bank Open", "From", "HUD");

            // Invokes the back button's click listeners before base.OnClick, so their effects
            // happen before the bank window is requested.
            Hud.btnBack.onClick.Invoke();
            base.OnClick();
        }
    }
}
