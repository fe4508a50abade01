/*
 * Wraps one special offer's config (SpecialOfferInfo) together with its runtime state, which goes
 * to the base class, and serves config fields through overrides. Store data comes from IapStore by
 * product id on each access, both for the offer's shop items and for its old price. After
 * injection, PostConstruct builds ItemPrice only when the config has a PriceConfig, so it needs
 * CurrencyFactory to be injected first. UpdateInfo swaps in new config while keeping trigger
 * progress, and Save packs config, state and the pending flag for persistence.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Common.Triggers;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffer : SpecialOfferBase, IOffer
    {
        private SpecialOfferInfo info;
        
        [Inject] public CurrencyFactory CurrencyFactory { get; set; }

        public SpecialOfferInfo Info => info;
        
        public override string Id => info.Id;
        public override OfferType Type => info.Type;
        public override string MaxVersion => info.MaxVersion;
        public override string MinVersion => info.MinVersion;
        public override Trigger Limit => info.Limit;
        public override List<Trigger> Conditions => info.Conditions;
        
        public string ViewId => info.ViewId;
	    /// <summary>
	    /// An offer with no PriceConfig counts as an in-app purchase, and its ItemPrice is never
	    /// set.
	    /// </summary>
	    public bool IsIAP => info.PriceConfig == null;
		
		public bool PendingIAP { get; set; }
        public string OldLocalizedPriceString => ProductMetadata?.localizedPriceString ?? string.Empty;
        public decimal OldLocalizedPrice => ProductMetadata?.localizedPrice ?? decimal.Zero;

        private ProductMetadata ProductMetadata
        {
            get
            {
                // The lookup runs on every access; on a store miss this returns null, so
                // OldLocalizedPriceString becomes an empty string and OldLocalizedPrice becomes
                // zero.
                if (!IapStore.GetProductInfo(info.OldPriceId, out var productInfo))
                    return null;
                
                return productInfo.MetaData;
            }
        }


        public ItemPrice ItemPrice { get; private set; }

        public SpecialOfferContent[] Contents
        {
            get
            {
                // A blank id only adds a log line; the contents are returned either way.
                if (string.IsNullOrWhiteSpace(Id))
                {
                    Debug.Log($"Contents before accessing (id = {Id}): {info.Contents}");
                }

                return info.Contents;
            }
        }
		
		/// <summary>
		/// Yields the default value when Contents is empty.
		/// </summary>
		public SpecialOfferContent Content => Contents.FirstOrDefault();
		
        public string[] InAppIds => info.InAppIds;

        public IEnumerable<OfferShopItem> ShopItems
        {
            get
            {
                // Contents are matched to in-app ids by position in the id list, so a store miss
                // skips only its own content.
                var i = 0;
                foreach (var id in info.InAppIds)
                {
                    // Example: InAppIds ["a","b"] where only "b" is in the store gives one item
                    // paired with Contents[1]. Contents must be at least as long as InAppIds.
                    if (IapStore.GetProductInfo(id, out var productInfo))
                        yield return new OfferShopItem(this, productInfo, id, info.Contents[i]);
                    i++;
                }
            }
        }

        /// <summary>
        /// Enumerates lazily and stops at the first id the store knows; null when none match.
        /// </summary>
        public OfferShopItem ShopItem => ShopItems.FirstOrDefault();

        public SpecialOffer(SpecialOfferInfo info, SpecialOfferState state, bool pendingIap = false) : base(state)
        {
            this.info = info;
            PendingIAP = pendingIap;
        }
        
        [PostConstruct]
        public void PostConstruct()
        {
            if (info.PriceConfig == null)
            {
                return;
            }
            
            // Currencies must be resolved through the factory before ItemPrice is built from the
            // config.
            info.PriceConfig.PostDeserialize(CurrencyFactory.Create);
            ItemPrice = new ItemPrice(info.PriceConfig);
        }

        public void UpdateInfo(SpecialOfferInfo updatedInfo)
        {
            // Progress is copied from the current triggers before info is replaced, because the
            // old triggers are gone after the assignment.
            foreach (var trigger in updatedInfo.Conditions)
            {
                trigger.ImportProgressFrom(info.Conditions);
            }
            // Limit is a single trigger, so it is wrapped in a one-item list to reuse the same
            // import call.
            updatedInfo.Limit.ImportProgressFrom(new List<Trigger>{info.Limit});
            
            info = updatedInfo;
        }

        public SpecialOfferSaveData Save()
        {
            return new SpecialOfferSaveData
            {
                OfferInfo = info,
                State = State,
                PendingIAP = PendingIAP,
            };
        }
    }
}
