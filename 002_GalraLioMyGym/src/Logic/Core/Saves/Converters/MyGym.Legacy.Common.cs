/*
 * Upgrades a save's JSON in place from older format versions toward the current one. SaveConverter
 * runs an ordered list of incremental converters; each one tests whether it can handle the JSON
 * and, if so, rewrites the JObject. ConvertTo stops at a target version by skipping steps whose
 * goal version is above it. Single steps move or copy sections into new top-level keys, add
 * coordinates to room blocks, or strip a save from a newer build down to its header.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using GalraLio.MyGym.Rooms;
    using Utils;

    public class SaveConverter : ISaveConverter
    {
        /// <summary>
        /// List order is the upgrade order: each converter's CanConvert sees the JSON as the ones
        /// before it left it.
        /// </summary>
        private readonly List<IncrementalSaveConverter> converters = new List<IncrementalSaveConverter>()
        {
            new SaveFromNewVersionConverter(),
            new WalletExtractor(),
            new ShopSaveDivider(),
            new NewContentSaveConverter(19, 20),
            new RoomBlocksConverter(),
            new DefaultWallProcessor(),
            new PlatinumCurrencyExtractor(),
            new StorageExtractor(),
            new SpiralIndexRemover(),
            new NewContentSaveConverter(25, 26),
            new ExperienceToFractionalConverter(),
            new DailyTypeConvertor()
        };

        public JObject ConvertToLatest(JObject json)
        {
            // Null input gives null output.
            if(json == null)
            {
                return null;
            }

            foreach(var converter in this.converters)
            {
                if(converter.CanConvert(json))
                {
                    converter.Convert(json);
                }
            }

            return json;
        }

        public JObject ConvertTo(int version, JObject json)
        {
            if(json == null)
            {
                return null;
            }

            // Example: ConvertTo(19) may run WalletExtractor (goal 18) and ShopSaveDivider (goal
            // 19) but skips StorageExtractor (goal 24); SaveFromNewVersionConverter, with goal
            // CurrentVersion + 1, is skipped unless the target is above the current version.
            foreach(var converter in this.converters.Where(converter => converter.GoalVersion <= version))
            {
                if(converter.CanConvert(json))
                {
                    converter.Convert(json);
                }
            }

            return json;
        }
    }

    public class SaveFromNewVersionConverter: IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            // Matches saves whose version is higher than this build knows.
            return version > GalraLio.MyGym.Data.Serialization.CurrentVersion;
        }

        public override int GoalVersion { get { return GalraLio.MyGym.Data.Serialization.CurrentVersion + 1; } }

        protected override void ConvertInternal(JObject jObject)
        {
            // Properties are copied to a list first so removing them does not disturb the loop;
            // only "header" is kept.
            foreach(var prop in jObject.Properties().ToList())
            {
                if(prop.Name != "header")
                {
                    jObject.Remove(prop.Name);
                }
            }
        }
    }

    // last used version: 18
    public class ShopSaveDivider: IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 18;
        }

        public override int GoalVersion { get { return 19; } }

        protected override void ConvertInternal(JObject jObject)
        {
            var shop = jObject["Shop"];
            if(shop == null)
            {
                return;
            }

            // The clone is taken before the original is moved. Example:
            // {"Shop":{"items":…,"purchaseHistory":…}} becomes
            // {"InAppPurchases":{"items":…,"purchaseHistory":…},"Shopping":{"items":…}}.
            var copy = shop.DeepClone();
            var mainShop = new JProperty("InAppPurchases", shop);

            // shop.Parent is the "Shop" property, so replacing it renames the key to
            // InAppPurchases at the same place.
            shop.Parent.Replace(mainShop);

            copy.Children<JProperty>().FirstOrDefault(p => p.Name == "purchaseHistory")?.Remove();
            jObject["Shopping"] = copy;
        }
    }

    public class SpiralIndexRemover: IncrementalSaveConverter
    {
        /// <summary>
        /// The map is filled again on each conversion, writing the same 60 keys each time.
        /// </summary>
        private readonly IDictionary<int, RoomCoordinates> map = new Dictionary<int, RoomCoordinates>();

        protected override bool CanConvertFromVersion(int version)
        {
            return version == 24;
        }

        public override int GoalVersion { get { return 25; } }

        protected override void ConvertInternal(JObject jObject)
        {
            this.PrepareConvertionMap();

            // A save without the Club room's blocks is left unchanged.
            var roomData = jObject["Rooms"]?["roomsData"]?["Club"];
            var blocks = roomData?["blocks"]?.AsJEnumerable();

            if(blocks == null)
            {
                return;
            }

            foreach(var jBlock in blocks)
            {
                var index = jBlock["index"].Value<int>();
                // An index outside the 6 by 10 grid is not in the map, so the indexer throws
                // KeyNotFoundException.
                var coordinates = this.map[index];

                jBlock["coordinates"] = JObject.FromObject(coordinates);
            }
        }

        private void PrepareConvertionMap()
        {
            // Every cell of a 6 by 10 grid is stored under its spiral block index, giving 60
            // entries.
            var size = new RoomCoordinates(6, 10);
            for(var i = 0; i < size.x; i++)
            {
                for(var j = 0; j < size.y; j++)
                {
                    var coordinate = new RoomCoordinates(i, j);
                    this.map[coordinate.ToSpiralBlockIndex(size)] = coordinate;
                }
            }
        }
    }

    public class StorageExtractor: IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 23;
        }

        public override int GoalVersion { get { return 24; } }

        protected override void ConvertInternal(JObject jObject)
        {
            var storageData = jObject["PlayerProfile"]?["storageData"];

            if(storageData == null)
            {
                return;
            }

            // The clone leaves storageData under PlayerProfile as well as copying it to the new
            // Storage key.
            var copy = storageData.DeepClone();

            jObject["Storage"] = copy;
        }
    }

    //last used version: 17
    public class WalletExtractor: IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            // Any version up to 17 matches, not just 17.
            return version <= 17;
        }

        public override int GoalVersion { get { return 18; } }

        protected override void ConvertInternal(JObject jObject)
        {
            // Example: coins 500 and fitBucks 3 give Wallet.accounts [{currency Coins, amount
            // 500}, {currency FitBucks, amount 3}]. A missing PlayerProfile or data section throws
            // here, and Add throws if a Wallet key already exists.
            var coins = jObject["PlayerProfile"]["data"]["coins"].Value<int>();
            var fitBucks = jObject["PlayerProfile"]["data"]["fitBucks"].Value<int>();

            jObject.Add(
                new JProperty("Wallet", new JObject(
                    new JProperty("accounts", new JArray(
                        new JObject(new JProperty("currency", "Coins"), new JProperty("amount", coins)),
                        new JObject(new JProperty("currency", "FitBucks"), new JProperty("amount", fitBucks))
                    ))))
            );
        }
    }
}
