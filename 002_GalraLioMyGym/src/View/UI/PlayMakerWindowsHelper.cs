/*
 * Translates PlayMakerWindowType values into WindowType instances through one static dictionary.
 * The dictionary is seeded with the built-in windows and can be extended at runtime. Each key maps
 * to a single shared instance, so ToRealType hands out the same object on every call for that key.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;

namespace GalraLio.MyGym.View.UI
{
    public static class PlayMakerWindowsHelper
    {
        static readonly Dictionary<PlayMakerWindowType, WindowType> map = new Dictionary<PlayMakerWindowType, WindowType>()
        {
            {PlayMakerWindowType.Shop, new ShopWindowType()},
            {PlayMakerWindowType.DailyQuests, new DailyQuests()},
            {PlayMakerWindowType.XShop, new XShop()},
            {PlayMakerWindowType.FriendsList, new FriendsList()},
			{PlayMakerWindowType.SportsmenAgency, new SportsmenAgency()},
			{PlayMakerWindowType.LinaModalHint, new LinaModalHint()},
            {PlayMakerWindowType.LinaHint, new LinaHint()},
            {PlayMakerWindowType.WheelOfFortneView, new WheelOfFortuneWindowType()},
            {PlayMakerWindowType.Welcome, new Welcome()},
            {PlayMakerWindowType.Bank, new Bank()},
            {PlayMakerWindowType.HQ, new HQ()},
            {PlayMakerWindowType.Trainers, new WindowTypes.Trainers()},
            {PlayMakerWindowType.BuyWithResources, new BuyWithResources()},
            {PlayMakerWindowType.LootboxOpening, new LootboxOpeningWindowType()},
        };

        /// <summary>
        /// The first mapping for a key wins; registering an existing key, including a built-in one,
        /// is silently ignored.
        /// </summary>
        public static void Register(PlayMakerWindowType type, WindowType window)
        {
            if (!map.ContainsKey(type))
                map[type] = window;
        }
        
        /// <summary>
        /// Returns false for an unmapped key; otherwise the result depends on WindowType.Equals.
        /// </summary>
        public static bool Is(this PlayMakerWindowType pmwt, WindowType wt)
        {
            return map.TryGetValue(pmwt, out var type) && type.Equals(wt);
        }
        
        /// <summary>
        /// Unlike Is, an unmapped key throws instead of yielding a result.
        /// </summary>
        public static WindowType ToRealType(this PlayMakerWindowType pmwt)
        {
            // Can not infer IWindowType from PlayMakerWindowType.
            // Did you forget to add your custom windows to playMakerWindowsHelper's map?
            if (!map.TryGetValue(pmwt, out var type))
                throw new System.Exception("Can not infer IWindowType from PlayMakerWindowType. Did you forget to add it to PlayMakerWindowsHelper's map?");
            
            return type;
        }
    }
}
