/*
 * Binds a priced special offer for display: its price, its old price, the coins and bucks it
 * contains and a computed discount percentage. The base class calls Init with the offer and its
 * shop item. Start can pop the view in with a scale tween.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public class OfferViewModel : BaseOfferViewModel
    {
        /// <summary>
        /// When true, Start scales the view up from zero as it appears.
        /// </summary>
        [UsedImplicitly]
        [EditorAssigned, SerializeField] private bool animateOnShow = true;

        /// <summary>
        /// True only when the offer contains more than zero coins, so the view can hide the coin
        /// block. HasBucks follows the same rule for bucks.
        /// </summary>
        [Binding]
        public bool HasCoins
        {
            get { return hasCoins; }
            private set
            {
                if (hasCoins == value)
                {
                    return;
                }

                hasCoins = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public int Coins
        {
            get { return coins; }
            private set
            {
                if (coins == value)
                {
                    return;
                }

                coins = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool HasBucks
        {
            get { return hasBucks; }
            private set
            {
                if (hasBucks == value)
                {
                    return;
                }

                hasBucks = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public int Bucks
        {
            get { return bucks; }
            private set
            {
                if (bucks == value)
                {
                    return;
                }

                bucks = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string Price
        {
            get { return price; }
            private set
            {
                if (string.Equals(price, value))
                {
                    return;
                }

                price = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string OldPrice
        {
            get { return oldPrice; }
            private set
            {
                if (string.Equals(oldPrice, value))
                {
                    return;
                }

                oldPrice = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string DiscountAmount
        {
            get { return discountAmount; }
            private set
            {
                if (string.Equals(discountAmount, value))
                {
                    return;
                }

                discountAmount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fills every bound value from the offer content and the shop item. Each setter notifies
        /// only on an actual change.
        /// </summary>
        protected override void Init(SpecialOffer offer, OfferShopItem shopItem)
        {
	        Price = shopItem.LocalizedPriceString;
	        OldPrice = offer.OldLocalizedPriceString;
			HasCoins = offer.Content.Coins > 0;
	        Coins = offer.Content.Coins;
			
			HasBucks = offer.Content.Bucks > 0;
	        Bucks = offer.Content.Bucks;

	        try
	        {
		        // The discount is one minus the ratio of the new price to the old one, as a
		        // percentage with no decimals. For example, 2.99 against 5.99 gives 1 - 0.499 =
		        // 0.501, so "-50%". Any exception leaves DiscountAmount at its previous value.
		        DiscountAmount = $"-{(1d - (double)(shopItem.LocalizedPrice / offer.OldLocalizedPrice)) * 100d :N0}%";
	        }
	        catch (System.Exception)
	        {
	        }
        }

        /// <summary>
        /// The scale tween runs from zero to one over 0.3 seconds with an ease-out-back overshoot.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (animateOnShow)
            {
                LeanTween.scale(gameObject, Vector3.one, .3f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
            }
        }

        private bool hasCoins;

        private int coins;

        private bool hasBucks;

        private int bucks;

        /// <summary>
        /// Empty defaults keep the bound strings non-null before Init runs.
        /// </summary>
        private string price = string.Empty;

        private string oldPrice = string.Empty;

        private string discountAmount = string.Empty;
    }
}
