/*
 * Implements ISkipSettings, which supplies the skip strategy with thresholds, a time ratio and a
 * price for the remaining time. BalanceDataSkipSettings reads every value from a
 * SkipSettingsBalance record and prices with a power curve, and its Careerist subclass replaces
 * the fixed multiplier 5 with param1. CustomSkipSettings holds settable values and prices with a
 * square root. DisabledSkipSettings and FreeSkipSettings are lazily created single instances that
 * never charge: the first has ratio 0, the second an unbounded free threshold. A null price means
 * nothing is charged.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public class BalanceDataSkipSettings : ISkipSettings
    {
        protected SkipSettingsBalance balanceData;

        public BalanceDataSkipSettings(SkipSettingsBalance balanceData)
        {
            this.balanceData = balanceData;
        }

        public float FreeSkipThreshold           => balanceData.freeSkipThreshold;
        public float AdvertisementSkipThreshold => balanceData.advertisementSkipThreshold;
        /// <summary>
        /// Skipping for an ad is allowed only when a placement name is configured.
        /// </summary>
        public bool  AllowSkipForAdvertisement   => !string.IsNullOrEmpty(balanceData.skipForAdvertisementPlacement);
        public string AdvertisementPlacement     => balanceData.skipForAdvertisementPlacement;
        public float SkipRatio                    => balanceData.skipRatio;
        public float SkipCostPerMinute           => balanceData.skipCostPerMinute;

        /// <summary>
        /// Returns null when no time is left or when skipCostPerMinute is zero or less. CostAmount
        /// uses that value as an exponent.
        /// </summary>
        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            if(timeLeft <= 0f)
                return null;
            
            if (balanceData.skipCostPerMinute <= 0)
                return null;
            
            //power cost formula
            return new ItemPrice(CurrencyExt.Of<FitBucks>(CostAmount(timeLeft)));
            
        }

        /// <summary>
        /// Computes 5 * (timeLeft * 0.001) ^ skipCostPerMinute, truncated, with a minimum of 1. For
        /// example, timeLeft 2000 with exponent 2 gives 5 * 4 = 20, and timeLeft 100 gives 0.05,
        /// which becomes 1.
        /// </summary>
        protected virtual int CostAmount(float timeLeft)
        {
            return Math.Max(1, (int) (5 * Math.Pow(timeLeft * .001f, balanceData.skipCostPerMinute)));
        }
    }

    public sealed class BalanceDataSkipSettingsForCareerist : BalanceDataSkipSettings
    {
        public BalanceDataSkipSettingsForCareerist(SkipSettingsBalance balanceData) : base(balanceData)
        {
        }

        protected override int CostAmount(float timeLeft)
        {
            // Same curve, but the multiplier comes from param1 instead of the constant 5.
            return Math.Max(1, (int) (balanceData.param1 * Math.Pow(timeLeft * .001f, balanceData.skipCostPerMinute)));
        }
    }


    /// <summary>
    /// Defaults are SkipRatio 1 and zero, false or null for the rest. With SkipCostPerMinute left
    /// at 0, it prices nothing.
    /// </summary>
    public sealed class CustomSkipSettings : ISkipSettings
    {
        public float FreeSkipThreshold        { get; set; }
        public float SkipRatio                { get; set; } = 1f;

        public float AdvertisementSkipThreshold { get; set; }
        public bool  AllowSkipForAdvertisement { get; set; }
        public string AdvertisementPlacement { get; set; }
        
        public float SkipCostPerMinute  { get; set; }

        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            if(timeLeft <= 0f)
                return null;
            
            float costPerTime = SkipCostPerMinute;
            if(costPerTime <= 0f) 
                return null;
            
            //square root cost formula
            return new ItemPrice(CurrencyExt.Of<FitBucks>(Math.Max(1, (int) Mathf.Sqrt(Mathf.RoundToInt(timeLeft) * costPerTime / 60f))));
        }
    }
    
    
    
    public sealed class DisabledSkipSettings : ISkipSettings
    {
        private static DisabledSkipSettings instance;
        public static ISkipSettings Instance  => instance ?? (instance = new DisabledSkipSettings()); 
        
        private DisabledSkipSettings(){}
        
        public float FreeSkipThreshold => 0f;
        public float AdvertisementSkipThreshold => 0f;
        public bool AllowSkipForAdvertisement => false;
        public string AdvertisementPlacement => string.Empty;
        /// <summary>
        /// A ratio of 0 makes DefaultSkipStrategy return Failed and report SkipMode.Disabled.
        /// </summary>
        public float SkipRatio => 0f;
        
        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            return null;
        }
    }
    
    public sealed class FreeSkipSettings : ISkipSettings
    {
        private static FreeSkipSettings instance;
        public static ISkipSettings Instance => instance ?? (instance = new FreeSkipSettings());
        
        private FreeSkipSettings(){}
        
        /// <summary>
        /// float.MaxValue makes any remaining time pass the free-skip check in DefaultSkipStrategy.
        /// </summary>
        public float FreeSkipThreshold => float.MaxValue;
        public float AdvertisementSkipThreshold => 0f;
        public bool AllowSkipForAdvertisement => false;
        public string AdvertisementPlacement => string.Empty;
        public float SkipRatio => 1f;

        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            return null;
        }
    }
}
