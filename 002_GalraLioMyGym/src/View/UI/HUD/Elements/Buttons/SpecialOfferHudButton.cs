/*
 * HUD button for one special offer type. It is enabled while any offer of that type is available,
 * and it asks the HUD to refresh when an offer of that type changes state. A click opens the
 * special offers window filtered to that type. When shown, it caches the first available offer
 * that is a SpecialOffer, and Update writes that offer's remaining time into the timer text every
 * frame while shown.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [Binding]
    public class SpecialOfferHudButton : HudButton
    {
        [SerializeField, EditorAssigned]
        protected Text timer;
        [SerializeField, EditorAssigned]
        protected OfferType type;


        [Inject]
        public IOffersProvider SpecialOffers { get; set; }
        [Inject]
        public SpecialOfferStateChanged SpecialOfferStateChanged { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public IDateTime DateTime { get; set; }

        protected override bool CanBeEnabled => SpecialOffers.GetAvailableOffersByType(type).Any();

        private bool elementShown;
        private SpecialOffer info;


        protected override void Start()
        {
            base.Start();
            SpecialOfferStateChanged.AddListener(OnOfferStateChanged);
        }

        protected override void OnElementShown(bool value)
        {
            base.OnElementShown(value);

            elementShown = value;
            if (value)
            {
                UpdateOffer();                
            }
        }

        private void UpdateOffer()
        {
            // OfType drops offers of other classes, so info can be null even while the button is
            // enabled. In that case Update leaves the timer text unchanged.
            info = SpecialOffers.GetAvailableOffersByType(type).OfType<SpecialOffer>().FirstOrDefault();
        }

        private void OnOfferStateChanged(SpecialOfferBase specialOffer, SpecialOfferState specialOfferState)
        {
            if (specialOffer.Type == type)
            {
                Hud?.RequestUpdateHUD();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SpecialOfferStateChanged?.RemoveListener(OnOfferStateChanged);
        }

        protected override void OnClick()
        {
            WindowWithOptionsRequest.Dispatch(new SpecialOffers(), new SpecialOffersWindowOptions
            {
                Offers = new[] {type}
            });
        }

        [UsedImplicitly]
        protected void Update()
        {
            if (elementShown && info != null)
            {
                // Remaining time is expiration minus the current UTC time. For example, 90 minutes
                // before expiration gives a 1:30:00 span, printed in short form.
                timer.text = PrintHelper.ToShortTimeString(info.Info.Limit.ExpirationTime - DateTime.UtcNow);
            }
        }
    }
}
