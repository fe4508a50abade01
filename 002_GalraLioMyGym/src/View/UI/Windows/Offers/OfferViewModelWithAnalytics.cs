/*
 * Abstract base for offer view models. Its Init sends a "Show Promo" analytics event, and derived
 * classes call it before their own setup. It declares the ViewId, OfferViewed and TryDestroying
 * members that each concrete view model supplies.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.SpecialOffers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    public abstract class OfferViewModelWithAnalytics : strange.extensions.mediation.impl.View, IOfferViewModel
    {
        [Inject]
        public GalraLio.MyGym.Core.Analytics.IAnalytics Analytics { protected get; set; }
        
        [Inject]
        public IPlayerProfileManager ProfileManager { private get; set; }
        
        [Inject]
        public InAppPurchasesProcessor PurchasesProcessor { private get; set; }
        
        public abstract string ViewId { get; }

        public abstract event Action OfferViewed;

        /// <summary>
        /// Overrides call this base method first so the show event is sent.
        /// </summary>
        public virtual void Init(IOffer next, Action sendOffersWindowClosed)
        {
            SendAnalytics(next);
        }

        /// <summary>
        /// Offers that are not SpecialOffer instances send no event.
        /// </summary>
        private void SendAnalytics(IOffer offer)
        {
            var specialOffer = offer as SpecialOffer;
            if (specialOffer == null)
            {
                return;
            }

            // "Player LTV" is the sum of moneySpent over the whole stored purchase history. An
            // empty history gives 0.
            Analytics.GameEvent("Show Promo", new GameEventParam("Level", ProfileManager.level), 
                new GameEventParam("Offer Type", specialOffer.Type.ToString()), 
                new GameEventParam("Offer id", specialOffer.Id),
                new GameEventParam("View id", specialOffer.ViewId),
                new GameEventParam("Player LTV", PurchasesProcessor.persistentData.PurchaseHistory.Sum(t => t.moneySpent)));
        }

        public abstract bool TryDestroying();
    }
}
