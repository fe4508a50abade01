/*
 * Shows the balance of one currency and animates changes to it. AccountValueChanged events for
 * other currencies are ignored. Matching events update a discovered flag and may reveal the
 * element. On initialization they set the text directly; otherwise they tween it from the
 * previously shown value. With showOnlyWhenDiscovered set, the counter stays hidden until the
 * currency has a positive balance or a positive total spent.
 */
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class HudCurrencyCounter : HudElement
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public AccountValueChanged AccountValueChanged { get; set; }

        [UsedImplicitly, EditorAssigned, SerializeField]
        protected CurrencyType currency;

        [SerializeField, EditorAssigned]
        private bool showOnlyWhenDiscovered;

        /// <summary>
        /// Always true unless showOnlyWhenDiscovered is set. In that case it follows
        /// alreadyDiscovered from the latest matching event.
        /// </summary>
        protected override bool CanBeEnabled
        {
            get
            {
                return !showOnlyWhenDiscovered || alreadyDiscovered;
            }
        }

        public CurrencyType Currency
        {
            get { return currency; }
        }

        private Text counter;
        /// <summary>
        /// Last value written to the text, used as the starting point of the next tween.
        /// </summary>
        private int value;
        private bool alreadyDiscovered;

        protected override void Awake()
        {
            counter = GetComponentInChildren<Text>();
        }

        protected override void Start()
        {
            base.Start();
            AccountValueChanged?.AddListener(OnAccountChanged);
        }

        private void OnAccountChanged(AccountChangedArgs accountChanged)
        {
            var type = accountChanged.Type;
            var newValue = accountChanged.Value;

            if (type != currency)
                return;

            // Recomputed on every matching event, so it is true only while the balance or the
            // total spent is above zero.
            alreadyDiscovered = accountChanged.TotalSpent > 0 || accountChanged.Value > 0;

            // Only attempts to show the element when it is inactive. An element that is already
            // visible is not re-checked here.
            if (!gameObject.activeSelf)
                TryShow(CanBeEnabled);

            // Initialization events set the number directly, without animation.
            if (accountChanged.IsInitialization)
            {
                counter.text = newValue.ToString();
                value = newValue;
                return;
            }

            // Used as the tween duration. A rise of more than 3 (10 to 20) takes 1.1 seconds; 10
            // to 12, or any decrease, takes 0.2 seconds.
            var delay = newValue - value > 3 ? 1.1f : 0.2f;

            // Cancels any tween still running on this object so two tweens do not write the text
            // at the same time.
            LeanTween.cancel(gameObject);
            LeanTween
                .value(gameObject, val =>
                {
                    value = (int)val;
                    counter.text = value.ToString();
                }, value, newValue, delay)
                .setEase(LeanTweenType.easeOutQuint)
                .setOnComplete(() => counter.text = newValue.ToString());


            // The field and text are set to the final value at once. The tween callback then
            // overwrites both with intermediate values, and on completion sets the text to the
            // exact final number.
            value = newValue;
            counter.text = newValue.ToString();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AccountValueChanged?.RemoveListener(OnAccountChanged);
        }
    }
}
