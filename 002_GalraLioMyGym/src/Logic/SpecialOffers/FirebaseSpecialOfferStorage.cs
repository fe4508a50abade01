/*
 * JSON shape of a remote special-offer entry. Opt-in serialization binds only the tagged members.
 * Both platform links and versions are read from JSON, but the public FirebaseStorageLink and
 * OfferVersion return the Android values.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FirebaseSpecialOfferStorage
    {
        [JsonProperty("view")]
        public string OfferId { get; set; }

        [JsonProperty("ios_link")]
        protected string FirebaseStorageLinkIos { get; set; }

        [JsonProperty("android_link")]
        protected string FirebaseStorageLinkAndroid { get; set; }

        public string FirebaseStorageLink => FirebaseStorageLinkAndroid;

        [JsonProperty("ios_version")]
        protected uint OfferIosVersion { get; set; }

        [JsonProperty("android_version")]
        protected uint OfferAndroidVersion { get; set; }

        public uint OfferVersion => OfferAndroidVersion;

        [JsonProperty("object_name")]
        public string WindowName { get; set; }
    }
}
