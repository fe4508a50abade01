/*
 * Offer description deserialized from balance data. After Json.NET fills it, PostProcess folds the
 * singular inapp and content fields into their array forms and clears the singular ones, so
 * readers should use InAppIds and Contents. The constructor supplies a content, limit and
 * condition list that stay in place when JSON omits those keys. Empty builds a blank instance that
 * goes through the same normalization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using System.Runtime.Serialization;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOfferInfo : ISpecialOfferInfo, IHasPriceConfig
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public OfferType Type { get; private set; }

        [JsonProperty("view")]
        public string ViewId { get; private set; }

        [JsonProperty("priority")]
        public int Priority { get; private set; }

        [JsonProperty("conditions")]
        public List<Trigger> Conditions { get; private set; }

        [JsonProperty("limit")]
        public TimeTrigger Limit { get; private set; }

        [JsonProperty("minVersion")]
        public string MinVersion { get; private set; }

        [JsonProperty("maxVersion")]
        public string MaxVersion { get; private set; }

        [JsonProperty("localisationHeaderKey")]
        public string LocalisationHeaderKey { get; private set; }

        [JsonProperty("oldPriceId")]
        public string OldPriceId { get; private set; }

        [JsonProperty("content")]
        public SpecialOfferContent Content { get; private set; }

        [JsonProperty("inapps")]
        public string[] InAppIds { get; private set; }

        [JsonProperty("inapp")]
        public string InAppId { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("placement", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Placement { get; private set; }

        [JsonProperty("contents")]
        public SpecialOfferContent[] Contents { get; set; }


        /// <summary>
        /// Json.NET calls this once deserialization of the object completes.
        /// </summary>
        [OnDeserialized]
        public void PostProcess(StreamingContext context)
        {
            PostProcess();
        }

        private void PostProcess()
        {
            var inAppId = InAppId;
            var inAppIds = InAppIds;
            // Properties can't be passed by ref, so each pair is copied into locals, normalized
            // and written back.
            MoveOneToMany(ref inAppId, ref inAppIds);
            InAppId = inAppId;
            InAppIds = inAppIds;

            var offerContent = Content;
            var offerContents = Contents;
            MoveOneToMany(ref offerContent, ref offerContents);
            Content = offerContent;
            Contents = offerContents;
        }

        /// <summary>
        /// Merges a single value into an array and then clears the single. For example, one = X
        /// with many = null gives [X]; one = X with many = [A] gives [A, X], and X is dropped if it
        /// equals A under default equality; one = null with many = null gives an empty array.
        /// </summary>
        private void MoveOneToMany<T>(ref T one, ref T[] many)
        {
            if (one == null)
            {
                if (many == null)
                {
                    many = new T[0];
                }

                return;
            }

            if (many == null)
            {
                many = new [] { one };
            }
            else
            {
                many = many.Union(new [] { one }).ToArray();
            }

            one = default(T);
        }

        /// <summary>
        /// When JSON omits "content", this default object is later moved into Contents by
        /// PostProcess, so Contents then holds one empty content.
        /// </summary>
        public SpecialOfferInfo()
        {
            Content = new SpecialOfferContent();
            Limit = new TimeTrigger();
            Conditions = new List<Trigger>();
        }

        /// <summary>
        /// Builds a new instance on each access.
        /// </summary>
        public static SpecialOfferInfo Empty
        {
            get
            {
                var empty = new SpecialOfferInfo();
                empty.PostProcess();
                return empty;
            }
        }
    }
}
