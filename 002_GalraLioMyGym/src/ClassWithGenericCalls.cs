/*
 * Lists, in one method that is never called, closed generic forms of the Parser calls in four
 * groups: single-key dictionaries, dictionaries keyed by a row type's nested Key, flat object
 * lists, and JSON objects. Each line names one type argument combination so that any tool scanning
 * the code, such as an ahead-of-time build, sees it, and the arguments passed play no part. A new
 * data type read through Parser gets a line here in the matching group.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.DataProcessing.CSV;

/// <summary>
/// Has no fields; its only behaviour is the list of generic calls below.
/// </summary>
public class ClassWithGenericCalls
{
    public ClassWithGenericCalls() { }

    // Metadata new method are defined in this method. This exist as a method purely for static analysis purposes, and the code itself will never run.
    public void ParserCalls()
    {
        // A local instance is enough because only the generic call sites matter, not any parsed
        // result.
        var parser = new Parser();
        parser.ParseStringToDictionary<int,PersonName>("");
        parser.ParseStringToDictionary<int,PersonName>("");
        parser.ParseStringToDictionary<string,ResourceShopInfo>("");
        // Composite-key tables pass the nested Key type of the row as the first type argument, for
        // example RoomExpandInfo.Key for RoomExpandInfo, so both must be listed together.
        parser.ParseStringToDictionaryWithCompositeKey<RoomExpandInfo.Key,RoomExpandInfo>("");
        parser.ParseStringToObjects<PlayerLevelData>("");
        parser.ParseStringToObjects<StorageCapacity>("");
        parser.ParseStringToObjects<Costume>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.DailyBonus.DailyBonusReward>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.DailyBonus.DailyBonusDay>("");
        parser.ParseStringToObjects<StyleCapacity>("");
        parser.ParseStringToDictionary<int,GalraLio.MyGym.Data.Estate.EstateType>("");
        parser.ParseStringToDictionaryWithCompositeKey<GalraLio.MyGym.Data.Estate.Upgrades.EquipmentUpgradeInfo.Key,GalraLio.MyGym.Data.Estate.Upgrades.EquipmentUpgradeInfo>("");
        parser.ParseStringToDictionary<int,Exercise>("");
        parser.ParseStringToDictionary<int,TrainerName>("");
        parser.ParseStringToDictionary<string,IAPEntryData>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Sport.SportExercise>("");
        // Keys need not be int or string; here the key type is SportsmanType, which gives a
        // separate instantiation from the int-keyed calls.
        parser.ParseStringToDictionary<GalraLio.MyGym.Data.Person.SportsmanType,GalraLio.MyGym.Data.Person.SportsmanData>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Sport.SportsmenStorageCapacity>("");
        parser.ParseStringToObjects<PersonPhrase>("");
        parser.ParseStringToObjects<CapacityLevels>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Quests.SportQuest.LaneQuestsCount>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Sport.SportCostume>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.RankAchievement.RankAchievementTableData>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.RankAchievement.RankAchievementTableDataSocial>("");
        parser.ParseStringToDictionary<int,GalraLio.MyGym.Data.RankAchievement.RankReward>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.JuiceBar.JuiceRecipesTableData>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.JuiceBar.FruitTreeDefinition>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Person.TrainerLevels>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.Person.TrainerUnlock>("");
        parser.ParseStringToObjects<GalraLio.MyGym.Data.DailyBonus.DailyBonusDayData>("");

        // JSON-parsed types form a second group, and each distinct type argument is its own
        // instantiation, separate from the table calls above.
        parser.ParseJson<EquipDecorShopConfig>("");
        parser.ParseJson<InteriorShopConfig>("");
        parser.ParseJson<GalraLio.MyGym.Modules.Xmas.XmasTimelineConfig>("");
        parser.ParseJson<EquipDecorShopConfig>("");
        parser.ParseJson<EquipDecorShopConfig>("");
        parser.ParseJson<InteriorShopConfig>("");
        parser.ParseJson<InteriorShopConfig>("");
        parser.ParseJson<GalraLio.MyGym.Data.Sport.SportResourceConfig>("");
        parser.ParseJson<GalraLio.MyGym.Data.Sport.SportEquipConfig>("");
        parser.ParseJson<GalraLio.MyGym.Data.News.PublicNewsConfig>("");
        parser.ParseJson<BankItemConfig>("");
        parser.ParseJson<BankShopConfig>("");
        parser.ParseJson<GalraLio.MyGym.Data.Person.TrainerIdleReward>("");
        parser.ParseJson<GalraLio.MyGym.Data.DailyBonus.DailyQuestSettings>("");
        parser.ParseJson<GalraLio.MyGym.Logic.SpecialOffers.SpecialOfferInfo>("");
        parser.ParseJson<GalraLio.MyGym.Core.Advertisements.Offerwall.impl.OfferWallConfig>("");
        parser.ParseJson<GalraLio.MyGym.Logic.SpecialOffers.FirebaseSpecialOfferStorage>("");
        parser.ParseJson<BalanceData>("");
        // A nested type such as BalanceData.AdvertisementBalance needs its own line even though
        // its outer type is listed on the line before.
        parser.ParseJson<BalanceData.AdvertisementBalance>("");
        parser.ParseJson<GalraLio.MyGym.Logic.Configs.FeatureConfig>("");
        parser.ParseJson<RewardedVideoGlobalsConfig>("");
        parser.ParseJson<RewardedVideosPlacements>("");
        parser.ParseJson<InterstitialAdsSettings>("");
        parser.ParseJson<InterstitialAdsPlacements>("");
        parser.ParseJson<TechnicalSettings>("");
    }
}
