using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    /// <summary>
    /// When a timer skips for free or for an ad, what share of it a skip removes (SkipRatio), and
    /// the price for a given time left (null when free).
    /// </summary>
    public interface ISkipSettings
    {
        float FreeSkipThreshold { get; }
        float AdvertisementSkipThreshold { get; }
        bool AllowSkipForAdvertisement { get; }
        string AdvertisementPlacement { get; }
        float SkipRatio { get; }
        ItemPrice CalculateCostForTime(float timeLeft);
    }
}
