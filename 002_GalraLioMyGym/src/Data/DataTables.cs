/*
 * Holds every balance table as a property whose attribute names its config key, with a private
 * setter so only the filler writes it. estateTypes carries the LinkTables post-processor, which
 * runs Link once that property is filled. Link reads many other tables and null-checks each, so it
 * links only what is filled by then. Link writes derived fields: exercise and estate type links,
 * stats, experience levels, currency objects, estate prices and daily bonus boxes. A static
 * instance is created eagerly; Link falls back to a new CurrencyFactory when none was injected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Advertisements.Offerwall.impl;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// The game's balance tables, one config key per member (the member's name). CSV tables
    /// ([ConfigProperty]) and JSON configs ([ConfigJsonProperty]) are filled by ConfigTypeFiller;
    /// afterwards the tables are linked: exercises to their equipment, prices to currencies,
    /// experience levels from player levels.
    /// </summary>
    public class DataTables
    {
        /// <summary>
        /// Created when the type is first used; nothing here injects into it, so its
        /// CurrencyFactory may be null.
        /// </summary>
        public static DataTables instance { get; } = new DataTables();

        [Inject] public CurrencyFactory CurrencyFactory { get; set; }

        /// <summary>
        /// LinkTables is attached only here, so linking depends on this table being filled.
        /// </summary>
        [ConfigProperty(Key = "estateTypes", PostProcessor = typeof(LinkTables))]
        public Dictionary<int, EstateType> estateTypes { get; private set; }

        [ConfigProperty(Key = "exercises")]
        public Dictionary<int, Exercise> exercises { get; private set; }

        /// <summary>
        /// The key type is nested in EquipmentUpgradeInfo.
        /// </summary>
        [ConfigProperty(Key = "equipmentUpgrades")]
        public Dictionary<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo> equipmentUpgrades { get; private set; }

        [ConfigProperty(Key = "expand")]
        public Dictionary<RoomExpandInfo.Key, RoomExpandInfo> expand { get; private set; }

        [ConfigProperty(Key = "sportsmen")]
        public Dictionary<SportsmanType, SportsmanData> sportsmen { get; private set; }

        [ConfigProperty(Key = "rankAchievements")]
        public RankAchievementTableData[] rankAchievements { get; private set; }

        [ConfigProperty(Key = "rankAchievementsSocial")]
        public RankAchievementTableDataSocial[] rankAchievementsSocial { get; private set; }

        [ConfigProperty(Key = "rankReward")]
        public Dictionary<int, RankReward> rankReward { get; private set; }

        [ConfigProperty(Key = "juiceRecipes")]
        public JuiceRecipesTableData[] juiceRecipes { get; private set; }

        [ConfigProperty(Key = "fruitTrees")]
        public FruitTreeDefinition[] fruitTrees { get; private set; }

        [ConfigProperty(Key = "trainerUnlocks")]
        public TrainerUnlock[] trainerUnlocks { get; private set; }

        [ConfigProperty(Key = "trainerLevels")]
        public TrainerLevels[] trainerLevels { get; private set; }

        [ConfigProperty(Key = "trainerNames")]
        public Dictionary<int, TrainerName> trainerNames { get; private set; }

        [ConfigProperty(Key = "sportExercises")]
        public SportExercise[] sportExercises { get; private set; }

        [ConfigProperty(Key = "sportCostumes")]
        public SportCostume[] sportCostumes { get; private set; }

        [ConfigProperty(Key = "sportsmenStorageCapacity")]
        public SportsmenStorageCapacity[] sportsmenStorageCapacity { get; private set; }

        [ConfigProperty(Key = "storageCapacity")]
        public StorageCapacity[] storageCapacity { get; private set; }

        [ConfigProperty(Key = "styleCapacity")]
        public StyleCapacity[] styleCapacity { get; private set; }

        [ConfigProperty(Key = "capacityLevels")]
        public CapacityLevels[] capacityLevels { get; private set; }

        [ConfigProperty(Key = "resourceShop")]
        public Dictionary<string, ResourceShopInfo> resourceShop { get; private set; }

        [ConfigProperty(Key = "playerLevels")]
        public PlayerLevelData[] playerLevels { get; private set; }

        /// <summary>
        /// Experience needed for each level: the exp column of playerLevels.
        /// </summary>
        public int[] experienceLevels { get; private set; }

        [ConfigProperty(Key = "costumes")]
        public Costume[] costumes { get; private set; }

        [ConfigProperty(Key = "dailyBonusDays")]
        public DailyBonusDay[] dailyBonusDays { get; private set; }

        /// <summary>
        /// The same rows read as the rewards they carry (boxId, dropRate, reward, countMin, countMax).
        /// </summary>
        [ConfigProperty(Key = "dailyBonusDays")]
        public DailyBonusReward[] dailyBonusRewards { get; private set; }

        [ConfigProperty(Key = "personFirstNamesMale")]
        public Dictionary<int, PersonName> personFirstNamesMale { get; private set; }

        [ConfigProperty(Key = "personFirstNamesFemale")]
        public Dictionary<int, PersonName> personFirstNamesFemale { get; private set; }

        [ConfigProperty(Key = "personLastNamesMale")]
        public Dictionary<int, PersonName> personLastNamesMale { get; private set; }

        [ConfigProperty(Key = "personLastNamesFemale")]
        public Dictionary<int, PersonName> personLastNamesFemale { get; private set; }

        [ConfigProperty(Key = "personsPhrases")]
        public PersonPhrase[] personsPhrases { get; private set; }

        [ConfigProperty(Key = "iapEntries")]
        public Dictionary<string, IAPEntryData> iapEntries { get; private set; }

        [ConfigJsonProperty(Key = "balanceData")]
        public BalanceData balanceData { get; private set; }

        [ConfigJsonProperty(Key = "AdvertisementBalance")]
        public BalanceData.AdvertisementBalance AdvertisementBalance { get; private set; }

        [ConfigJsonProperty(Key = "DailyQuestSettings")]
        public DailyQuestSettings DailyQuestSettings { get; private set; }

        [ConfigJsonProperty(Key = "sportEquipment")]
        public SportEquipConfig[] sportEquipment { get; private set; }

        [ConfigJsonProperty(Key = "sportResources")]
        public SportResourceConfig[] sportResources { get; private set; }

        [ConfigJsonProperty(Key = "shopEquip")]
        public EquipDecorShopConfig[] shopEquip { get; private set; }

        [ConfigJsonProperty(Key = "shopDecor")]
        public EquipDecorShopConfig[] shopDecor { get; private set; }

        [ConfigJsonProperty(Key = "FloorShop")]
        public InteriorShopConfig[] FloorShop { get; private set; }

        [ConfigJsonProperty(Key = "WallShop")]
        public InteriorShopConfig[] WallShop { get; private set; }

        [ConfigJsonProperty(Key = "BankConfig")]
        public BankItemConfig[] BankConfig { get; private set; }

        [ConfigJsonProperty(Key = "BankShopConfig")]
        public BankShopConfig BankShopConfig { get; private set; }

        [ConfigJsonProperty(Key = "specialOffers")]
        public SpecialOfferInfo[] specialOffers { get; private set; }

        [ConfigJsonProperty(Key = "specialOffersStorage")]
        public FirebaseSpecialOfferStorage[] specialOffersStorage { get; private set; }

        [ConfigJsonProperty(Key = "offerWallConfigs")]
        public OfferWallConfig[] offerWallConfigs { get; private set; }

        [ConfigJsonProperty(Key = "RewardedVideosPlacements")]
        public RewardedVideosPlacements RewardedVideosPlacements { get; private set; }

        [ConfigJsonProperty(Key = "RewardedVideoGlobalsConfig")]
        public RewardedVideoGlobalsConfig RewardedVideoGlobalsConfig { get; private set; }

        [ConfigJsonProperty(Key = "InterstitialAdsSettings")]
        public InterstitialAdsSettings InterstitialAdsSettings { get; private set; }

        [ConfigJsonProperty(Key = "InterstitialAdsPlacements")]
        public InterstitialAdsPlacements InterstitialAdsPlacements { get; private set; }

        [ConfigJsonProperty(Key = "PublicNews")]
        public PublicNewsConfig[] PublicNews { get; private set; }

        [ConfigJsonProperty(Key = "TechnicalSettings")]
        public TechnicalSettings TechnicalSettings { get; private set; }

        /// <summary>
        /// FeatureConfigConverter controls how this array is parsed.
        /// </summary>
        [ConfigJsonProperty(Key = "Features"), JsonConverter(typeof(FeatureConfigConverter))]
        public FeatureConfig[] Features { get; private set; }

        /// <summary>
        /// Raw text: the first line is the version number, the rest the policy.
        /// </summary>
        [ConfigProperty(Key = "PrivacyPolicy")]
        public string PrivacyPolicy { get; private set; }

        /// <summary>
        /// Read as raw text, like PrivacyPolicy.
        /// </summary>
        [ConfigProperty(Key = "TermsOfUse")]
        public string TermsOfUse { get; private set; }

        /// <summary>
        /// Links the filled tables: each estate type gets the exercises its ex1..ex3 columns name
        /// (missing ids are logged and left out), each exercise its equipment, each estate type the
        /// per-stat maximum of its exercises (main stat also on a 0..4 scale against the strongest
        /// estate type) and the prices of its shop entry; configured prices
        /// get their currency objects; each daily bonus day gets the box its row names.
        /// </summary>
        public void Link()
        {
            // A null estateTypes gives an empty loop; the same pattern guards every table below.
            foreach (var estateType in estateTypes?.Values ?? Enumerable.Empty<EstateType>())
            {
                var linked = new List<Exercise>();
                // Negative ids are skipped silently, while unknown ids are logged. Example: ids
                // {3, -1, 7} with 7 missing link only exercise 3 and log 7.
                foreach (var id in estateType.exercisesIds.Where(id => id >= 0))
                {
                    if (exercises != null && exercises.TryGetValue(id, out var exercise))
                    {
                        // An exercise named by two estate types keeps the one processed last.
                        exercise.equipment = estateType;
                        linked.Add(exercise);
                    }
                    else
                    {
                        Debug.LogError($"Estate type {estateType.id} names exercise {id}, which is not in the exercises table.");
                    }
                }

                estateType.exercises = linked.ToArray();
                // Stats are rebuilt from scratch each time Link runs.
                estateType.stats = new Stats();
                foreach (ExerciseType type in new[] { ExerciseType.Arms, ExerciseType.Legs, ExerciseType.Torso, ExerciseType.Cardio })
                {
                    // Each stat is the maximum over the linked exercises, or 0 with none. Example:
                    // Arms values 2 and 5 give 5.
                    estateType.stats.Set(type, linked.Count == 0 ? 0 : linked.Max(e => e.stats.Get(type)));
                }
            }

            // The main stat of each estate type is the stat its stats.Type names. DefaultIfEmpty
            // keeps Max from throwing when the table is empty.
            var strongest = estateTypes?.Values.Select(e => e.stats.Get(e.stats.Type)).DefaultIfEmpty(0).Max() ?? 0;
            foreach (var estateType in estateTypes?.Values ?? Enumerable.Empty<EstateType>())
            {
                // Example: strongest 10 and this main stat 5 give 4 × 5 / 10 = 2. The zero check
                // avoids dividing by zero.
                estateType.stats.MainNormalizedValue = strongest == 0 ? 0f : 4f * estateType.stats.Get(estateType.stats.Type) / strongest;
            }

            experienceLevels = playerLevels?.Select(level => level.exp).ToArray();

            // Covers the static instance and any other instance built without injection.
            var factory = CurrencyFactory ?? new CurrencyFactory();
            Func<CurrencyType, int, ICurrency> create = factory.Create;
            // These arrays all implement IHasPriceConfig, so array covariance lets them sit in one
            // list; null arrays are filtered out next.
            var priced = new IEnumerable<IHasPriceConfig>[] { shopEquip, shopDecor, FloorShop, WallShop, sportEquipment, sportResources };
            foreach (var config in priced.Where(list => list != null).SelectMany(list => list).Where(c => c.PriceConfig != null))
            {
                config.PriceConfig.PostDeserialize(create);
            }

            // Only equipment and decor shop entries attach prices to estate types, matched by
            // their Id against the estateTypes key.
            foreach (var config in new[] { shopEquip, shopDecor }.Where(list => list != null).SelectMany(list => list))
            {
                config.MultiPriceConfigs?.ForEach(price => price.PostDeserialize(create));
                if (estateTypes != null && estateTypes.TryGetValue(config.Id, out var estateType) && config.PriceConfig != null)
                {
                    // An entry without PriceConfig leaves the estate type's price as it was. If
                    // both shops hold the same Id, the decor entry is applied last and wins.
                    estateType.price = new ItemPrice(config.PriceConfig) { Level = estateType.levelRequirement };
                    // Without multi-prices the estate type gets an empty list, not null.
                    estateType.multiPrice = (config.MultiPriceConfigs ?? new List<ItemPriceConfig>())
                        .Select(price => new ItemPrice(price) { Level = estateType.levelRequirement })
                        .ToList();
                }
            }

            // An empty array stands in for a missing table here and on the news below.
            foreach (var config in BankConfig ?? new BankItemConfig[0])
            {
                config.PostDeserialize(create);
            }

            foreach (var news in PublicNews ?? new PublicNewsConfig[0])
            {
                news.PostDeserialize(create);
            }

            // Each day row names its box by boxId; the box holds the rewards of every row with that id.
            for (var i = 0; i < Math.Min(dailyBonusDays?.Length ?? 0, dailyBonusRewards?.Length ?? 0); i++)
            {
                // Gathers every reward row whose boxId matches row i's. Example: boxIds [1, 1, 2]
                // give rows 0 and 1 a box holding rows 0 and 1, and row 2 a box holding row 2.
                var rewards = dailyBonusRewards.Where(reward => reward.boxId == dailyBonusRewards[i].boxId).ToList();
                // Each day's boxes are replaced by this single box.
                dailyBonusDays[i].boxes = new List<DailyBonusBox> { new DailyBonusBox { rewards = rewards } };
            }
        }

        /// <summary>
        /// Private and nested, so PostProcessorsFactory creates it only through its non-public
        /// path. The cast means it works only on properties of DataTables.
        /// </summary>
        private class LinkTables : IConfigPostProcessor
        {
            public void Process(object container, PropertyInfo pi)
            {
                ((DataTables) container).Link();
            }
        }
    }
}
