using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// A store product as the shop shows it: its id and the store's localized price and texts.
    /// The default value (unknown product) has no metadata.
    /// </summary>
    public struct ProductInfo
    {
        public string Id { get; }
        public ProductMetadata MetaData { get; }

        public ProductInfo(string id, ProductMetadata metaData)
        {
            Id = id;
            MetaData = metaData;
        }
    }
}
