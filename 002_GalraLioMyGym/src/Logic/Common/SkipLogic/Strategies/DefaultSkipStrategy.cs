/*
 * Decides whether and how a remaining wait can be skipped under given ISkipSettings. TrySkipAsync
 * checks in order: a ratio of zero or less fails, time at or below the free threshold skips at
 * once, eligible rewarded video goes to the ad path, and anything else is priced and paid in
 * FitBucks. GetSkipMode and GetSkipCost repeat the same checks without showing ads or spending.
 * When the ratio is below 1, success returns GenericBooster rather than Skipped.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Strategies
{
	public class DefaultSkipStrategy : ISkipStrategy
	{
		[Inject]
		public LogicAdvertisements     LogicAdvertisements { get; set; }
		[Inject]
		public IPlayerProfileManager   PlayerProfile       { get; set; }

		public async Task<SkipResult> TrySkipAsync(ISkipSettings skipSettings, float timeLeft, string contextTag)
		{
			if(skipSettings.SkipRatio <= 0f)
				return SkipResult.Failed;
			
			if (timeLeft <= 0f || timeLeft <= skipSettings.FreeSkipThreshold)
				return SkipResult.Skipped;

			if (skipSettings.AllowSkipForAdvertisement 
			    && PlayerProfile.level >= DataTables.instance.AdvertisementBalance.skipsStartLevel
			    && timeLeft <= skipSettings.AdvertisementSkipThreshold 
			    && LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement, useFallbackToReward: false))
			{
				// Turns the ad callback into an awaitable result. If ShowRewardedVideo returns
				// false, control falls through to Failed, and the paid path is not tried.
				var tcs = new TaskCompletionSource<SkipResult>();
				if(LogicAdvertisements.ShowRewardedVideo((result, cost)=> tcs.SetResult( 
					result ? skipSettings.SkipRatio < 1f ? SkipResult.GenericBooster : SkipResult.Skipped : SkipResult.Failed),
					skipSettings.AdvertisementPlacement))
				{
					return await tcs.Task;
				}
			}
			else
			{
				// Only the ratio-scaled time is priced. For example, 120 left at ratio 0.5 prices
				// 60.
				int finalTimeLeft = Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio);
				var skipCost = skipSettings.CalculateCostForTime(finalTimeLeft);
				// A null or free price succeeds without spending. Otherwise success depends on
				// SpendMoney accepting the charge.
				if(skipCost == null || skipCost.IsFree || PlayerProfile.SpendMoney(skipCost, new SpendingInfo("Skip",contextTag)))
					return skipSettings.SkipRatio < 1f ? SkipResult.GenericBooster : SkipResult.Skipped;
			}
			return SkipResult.Failed;
		}

		public SkipMode GetSkipMode(ISkipSettings skipSettings, float timeLeft)
		{
			if(skipSettings.SkipRatio <= 0f || timeLeft <= 0f)
				return SkipMode.Disabled;
			
			// A free skip is reported as CostOrFree too. Callers can tell it apart by GetSkipCost
			// returning null.
			if (timeLeft <= 0f || timeLeft <= skipSettings.FreeSkipThreshold)
				return SkipMode.CostOrFree;
			
			if (skipSettings.AllowSkipForAdvertisement 
			    && PlayerProfile.level >= DataTables.instance.AdvertisementBalance.skipsStartLevel
			    && timeLeft <= skipSettings.AdvertisementSkipThreshold
				&& LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement, useFallbackToReward: false))
			{
				return SkipMode.Advertisement;
			}
			
			return SkipMode.CostOrFree;
		}
		
		
		public ItemPrice GetSkipCost(ISkipSettings skipSettings, float timeLeft)
		{
			if(skipSettings.SkipRatio <= 0f || timeLeft <= 0f)
				return null;
			
			// Time at or below the free threshold returns null, meaning free. The same ratio
			// scaling as TrySkipAsync keeps the shown price equal to the charged one.
			if(timeLeft > skipSettings.FreeSkipThreshold)
			{
				int finalTimeLeft = Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio);
				return skipSettings.CalculateCostForTime(finalTimeLeft); 
			}
			return null;
		}
	}
}
