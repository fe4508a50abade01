/*
 * Holds the Xmas event's remotely configured data: the decor shop, the interior shop and the
 * timeline. Each is read from a key that starts with "Xmas". Two fixed limits are stored as
 * constants. The DecorShop attribute names a post-processor that calls PostProcess, which turns
 * each shop entry's price config into currencies through the injected CurrencyFactory and then
 * loops over the interior entries. CurrencyFactory must therefore be injected before
 * post-processing runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasConfig
    {
        /// <summary>
        /// Prefix for the config keys; for example, the decor shop key becomes "Xmas_DecorShop".
        /// </summary>
        public const string Xmas = "Xmas";

        [Inject] public CurrencyFactory CurrencyFactory { get; set; }

        [Inject] public DataTables DataTables { get; set; }

        public int MinLevelToParticipate { get { return 8; } }

        public int GiftsLimit { get { return 40; } }

        [ConfigJsonProperty(Key = Xmas + "_DecorShop",
            PostProcessor = typeof(XmasConfigsPostProcessor))]
        public EquipDecorShopConfig[] DecorShop { get; set; }

        [ConfigJsonProperty(Key = Xmas + "_InteriorShop")]
        public InteriorShopConfig[] InteriorShop { get; set; }

        [ConfigJsonProperty(Key = Xmas + "_Timeline")]
        public XmasTimelineConfig Timeline { get; set; }

        public void PostProcess()
        {
            PostDeserializeCurrencies();
            BindInteriors();
        }

        void PostDeserializeCurrencies()
        {
            // Both shop arrays are passed as IHasPriceConfig sequences, so every entry of either
            // shop goes through the same price conversion.
            PostSerializeConfigList(DecorShop);
            PostSerializeConfigList(InteriorShop);
        }

        void PostSerializeConfigList(IEnumerable<IHasPriceConfig> configs)
        {
            foreach (var priceConfig in configs)
            {
                PostDeserializeShopConfig(priceConfig);
            }
        }

        private void BindInteriors()
        {
            foreach (InteriorShopConfig i in InteriorShop)
            {
            }
        }

        /// <summary>
        /// If building currencies by their configured type throws, the error is logged and the
        /// price is rebuilt with the coin factory. A bad currency entry therefore falls back to
        /// coins and does not stop the remaining entries.
        /// </summary>
        private void PostDeserializeShopConfig(IHasPriceConfig config)
        {
            try
            {
                config.PriceConfig.PostDeserialize(CurrencyFactory.Create);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                config.PriceConfig.PostDeserialize(CurrencyFactory.CreateCoins);
            }
        }

        /// <summary>
        /// Process casts the container to XmasConfig, so this processor fits only properties
        /// declared on this class.
        /// </summary>
        private class XmasConfigsPostProcessor : IConfigPostProcessor
        {
            public void Process(object container, PropertyInfo pi)
            {
                ((XmasConfig) container).PostProcess();
            }
        }
    }
}
