/*
 * Builds the values an unlock popup shows for a room, in one of two modes: a resources or coins
 * cost, or a skippable timer. For a cost, it works out how many fit bucks would cover what the
 * player still lacks, and it shows that price only when the player cannot pay now. For a timer,
 * the price text is the bucks cost of skipping. It is set only when skipping may be paid or free
 * and a skip cost exists.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests {
	public class GymUnlockViewData {
		public enum GymUnlockViewDataType {
			Timer,
			Resources
		}

		public RoomType RoomName { get; }
		public string Title { get; }
		public string MessageText { get; }

		/// <summary>
		/// Price for timer skip or initial price
		/// </summary>
		public string PriceText { get; }

		public bool PriceTextActive { get; }
		public bool ButtonBucksIconActive { get; }
		public bool UnlockTextActive { get; }
		public GymUnlockViewDataType ShowType { get; }
		/// <summary>
		/// Price for unlock blocking by resources and coins
		/// </summary>
		public Cost UnlockCost { get; }
		public IPlayerProfileInteractionProvider PlayerProfile { get; }
		public ISkippable Skippable { get; }
		
		public GymUnlockViewData(RoomType roomName, 
								   string title, 
								   string message, 
								   Cost unlockCost, 
								   IPlayerProfileInteractionProvider profile) {
			RoomName = roomName;
			Title = title;
			MessageText = message;
			ShowType = GymUnlockViewDataType.Resources;
			PlayerProfile = profile;
			UnlockCost = unlockCost;

			// Affordability of the full cost is checked once; the CoinsOnly and BucksOnly branches
			// and the visibility flags below all depend on it.
			var canUnlockNow = profile.CanSpend(unlockCost.ToItemPrice());
			
			// Accumulates the fit bucks needed to cover the shortfall, which becomes the displayed
			// price.
			var oldPrice = 0;
			switch (unlockCost.type)
			{
				case Cost.CostType.None:
					break;
				case Cost.CostType.CoinsOnly:
					if (!canUnlockNow)
					{
						// When unaffordable, the whole coin price is converted to bucks, not just
						// the missing part.
						oldPrice += CurrencyExchange.CoinsToFitBucks(unlockCost.value);
					}

					break;
				case Cost.CostType.BucksOnly:
					if (!canUnlockNow)
					{
						oldPrice += unlockCost.value;
					}

					break;
				case Cost.CostType.ResourcesOnly:

					// Only missing units are charged. For example, needing 5 with 3 in storage
					// charges 2 units at that resource's bucks price, while holding 7 clamps to 0
					// and the entry is dropped.
					oldPrice += unlockCost.resources
						.Select(resource => new {resource, needMoreCount = Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))})
						.Where(a => a.needMoreCount != 0)
						.Select(a => CurrencyExchange.PriceInFitbucks(a.resource.Key) * a.needMoreCount).Sum();

					break;
				case Cost.CostType.ResourcesAndCoins:
					oldPrice += unlockCost.resources
						.Select(resource => new {resource, needMoreCount = Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))})
						.Where(a => a.needMoreCount != 0)
						.Select(a => CurrencyExchange.PriceInFitbucks(a.resource.Key) * a.needMoreCount).Sum();
					
					// Only the coin shortfall is converted. For example, a price of 100 with 60
					// coins converts 40.
					if (profile.coins < unlockCost.value)
						oldPrice += CurrencyExchange.CoinsToFitBucks(unlockCost.value - profile.coins);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			
			
			PriceText = oldPrice.ToString();
			// The price and bucks icon appear only when the player cannot unlock right away.
			PriceTextActive = !canUnlockNow;
			ButtonBucksIconActive = !canUnlockNow;
			UnlockTextActive = true;
		}

		public GymUnlockViewData(RoomType roomName, 
								   string title, 
								   string message,
								   ISkippable skippable) {
			RoomName = roomName;
			Title = title;
			MessageText = message;
			ShowType = GymUnlockViewDataType.Timer;
			Skippable = skippable;
			// Without a skip cost, or in another skip mode, PriceText stays null and both
			// visibility flags stay false.
			if (skippable.SkipMode == SkipMode.CostOrFree)
				if (skippable.SkipCost != null)
				{
					PriceText = skippable.SkipCost?.FitBucks()?.Amount.ToString();
					PriceTextActive = true;
					ButtonBucksIconActive = true;
				}
		}
	}
}
