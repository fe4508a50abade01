/*
 * Window kinds are empty marker classes whose identity is their runtime type alone: Equals
 * compares exact types and the hash code is the type's, so any two instances of one class are
 * equal and interchangeable as dictionary keys. The == and != operators go through the static
 * object.Equals, which treats two nulls as equal and a single null as unequal before calling the
 * override.
 */
namespace GalraLio.MyGym.View.UI
{
    public abstract class WindowType
    {
        public override bool Equals(object obj)
        {
            if (obj is null) 
                return false;

            // Exact type match, not inheritance: an instance of a subclass would not equal one of
            // its base class, whereas IsNot below uses is and matches subclasses too.
            return obj.GetType() == GetType();
        }

        public override int GetHashCode()
        {
            // Matches Equals, so all instances of one class share a hash, as WindowManager's
            // dictionary keys need.
            return GetType().GetHashCode();
        }

        protected bool Equals(WindowType other)
        {
            return other.GetType() == GetType();
        }

        public static bool operator == (WindowType left, WindowType right)
        {
            return Equals(left, right);
        }
        public static bool operator != (WindowType left, WindowType right)
        {
            return !Equals(left, right);
        }
    }
}

namespace GalraLio.MyGym.View.UI.WindowTypes
{
    /// <summary>
    /// Stands for the empty state; WindowManager uses it for no window shown and for hide-all
    /// requests.
    /// </summary>
    public class NoWindow : WindowType {}
    public class ShopWindowType : WindowType{}
    public class Settings : WindowType {}
    public class PopUp : WindowType{}
    public class ConfirmWithBucks : WindowType {}
    public class HUD : WindowType{}
    public class OldDailyQuests: WindowType{}
    public class DailyBonus: WindowType{}
    public class VisitorQuests: WindowType{}
    public class LevelUp: WindowType{}
    /// <summary>
    /// WindowManager never toggles a registered window of this type when another window is shown,
    /// and gives it its own HUD tutorial flag.
    /// </summary>
    public class TutorialMsg: WindowType{}
    public class TutorialMsgModal : WindowType{}
    public class Storage: WindowType{}
    public class BuyMissingResources: WindowType{}
    public class BuyWithResources: WindowType{}
    
    public class SportShop: WindowType{}
    public class SportsmansList: WindowType{}
    public class SportLaneQuest: WindowType{}
    
    public class SportsmenAgency: WindowType{}
    public class SportTimeQuest: WindowType{}
    
    public class SportsmanTraining: WindowType{}
    public class GymUnlock: WindowType{}
    public class ShopUltimate: WindowType{}
    public class RateUs: WindowType{}
    public class Tooltip: WindowType{}
    public class FriendsList: WindowType{}
    public class Promo : WindowType{}
    public class RankAchievements : WindowType{}
    public class RankLvlUp : WindowType{}
    public class Style : WindowType{}
    public class UpgradeEquipment : WindowType{}
    
    public class HQ : WindowType{}
    public class SportClubLocked : WindowType{}
    public class JuiceBarLocked : WindowType{}
    public sealed class WheelOfFortuneLocked : WindowType{}
    public class Unlock : WindowType{}
    public class MakeJuice : WindowType{}
    public class SportAgencyLocked : WindowType{}
    public class Trainers : WindowType{}
    public class XShop : WindowType{}
    public class JuiceBarShopWindowType : WindowType{}
    public class Leaderboard : WindowType{}
    public class Bank : WindowType{}
    public class BeachLocked : WindowType{}
    public class StadiumLocked : WindowType{}
    public class SpecialOffers : WindowType{}
    public class NewsWindowType : WindowType{}
    public class WheelOfFortuneWindowType : WindowType{}
    public sealed class IdleTrainerWindowType : WindowType{}
    public sealed class TrainerInfoWindowType : WindowType{}
    public sealed class UserReportWindowType : WindowType{}
    
    //Christmas
    public class Santa : WindowType{}
    public class ChristmasGift : WindowType{}
    public class ChristmasGiftsWarning : WindowType{}
    public class ChristmasGiftsLocked : WindowType{}
    public class ChristmasMerryChristmas : WindowType{} 
    public sealed class ChristmasTutorial : WindowType{}

    //Tutorial lina
    public class LinaHint : WindowType{}
    public class LinaModalHint : WindowType{}
    public class Welcome : WindowType{}
    public class DailyQuests : WindowType{}
    public class InApp : WindowType{}
    public class OfferWallReward : WindowType{}
    public class GymCustomize : WindowType{}
    /// <summary>
    /// WindowManager leaves the HUD modal flags unchanged when this type is shown or closed.
    /// </summary>
    public class ModalDialog : WindowType{}
    public class BuyWithBucks : WindowType{}
    public class TermsOfUse : WindowType{}
    public class LegalConsent : WindowType{}

    public class OtherWindowType : WindowType{}

    public static class WindowTypeExtension
    {
        /// <summary>
        /// True when me is not an instance of TWinType or a subclass of it, and also for a null me.
        /// For example new PopUp().IsNot&lt;NoWindow&gt;() is true, new
        /// NoWindow().IsNot&lt;NoWindow&gt;() is false.
        /// </summary>
        public static bool IsNot<TWinType>(this WindowType me)
            where TWinType : WindowType
        {
            return !(me is TWinType);
        }
    }
}
