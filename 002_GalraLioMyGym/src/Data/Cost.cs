/*
 * Represents a price that can be coins, bucks, resources or resources plus coins, and stores it as
 * JSON through only its marked fields. The constructors set the type from a string or an enum,
 * copy another cost, or build a cost from a single resource. The queries derive the icon, whether
 * the cost is free, and its total amount from the type together with value and the resource
 * counts. ToItemPrice turns the cost into the shop's ItemPrice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class Cost
	{
		public Cost()
		{
		}

		/// <summary>
		/// "Coins" maps to CoinsOnly and "Bucks" to BucksOnly. Any other string logs an error and
		/// returns early, so type is None, value and level stay 0, and the cost reads as free.
		/// </summary>
		public Cost(string type, int value, int level = 0)
		{
			switch (type)
			{
				case "Coins":
					this.type = CostType.CoinsOnly;
					break;
				case "Bucks":
					this.type = CostType.BucksOnly;
					break;
				default:
					this.type = CostType.None;
					Debug.LogError("Wrong cost type in constructor");
					return;
			}

			this.value = value;
			this.level = level;
		}

		public Cost(CostType type, int value, int level = 0)
		{
			this.type = type;
			this.value = value;
			this.level = level;
		}

		public Cost(Cost other)
		{
			type = other.type;
			value = other.value;
			level = other.level;
			// Copies the entries into a new dictionary, so adding resources to this cost leaves
			// the other's resources unchanged.
			resources = new Dictionary<StorableType, int>(other.resources);
		}

		/// <summary>
		/// Both value and the single resource entry receive the same number. For example, (res, 5)
		/// gives value 5 and resources {res: 5}.
		/// </summary>
		public Cost(StorableType res, int value)
		{
			this.value = value;

			type = CostType.ResourcesOnly;

			resources.Add(res, value);

			level = 0;
		}

		[JsonProperty] public CostType type;								//Тип цены
		[JsonProperty] public int value;									//Цена в монетах/баксах
		[JsonProperty] public int level;
		[JsonProperty] public Dictionary<StorableType, int> resources = new Dictionary<StorableType, int>();	//Количество ресурсов

		public void AddResource(StorableType id, int count = 1)
		{
			// Unknown ids and counts of zero or less are ignored. A repeated id accumulates, so
			// adding 2 and then 3 of one id stores 5.
			if (id.IsUnknown || count <= 0)
				return;

			if (resources.ContainsKey(id))
				resources[id] += count;
			else
				resources.Add(id, count);
		}

		public enum CostType { None, CoinsOnly, BucksOnly, ResourcesOnly, ResourcesAndCoins }

		/// <summary>
		/// Any type other than CoinsOnly, including None and the resource types, gets the bucks
		/// sprite.
		/// </summary>
		[JsonIgnore]
		public Sprite Icon => type == CostType.CoinsOnly
			? SingletonResource<GUICollections>.instance.GetSpriteCoins()
			: SingletonResource<GUICollections>.instance.GetSpriteBucks();

		/// <summary>
		/// A resources-only cost shows its resource's icon; any other the coins or bucks icon.
		/// </summary>
		public Sprite GetSprite()
		{
			return type == CostType.ResourcesOnly ? resourceType.GetIcon() : Icon;
		}

		public override string ToString()
		{
			return PrintHelper.FormatCurrencyAmount(value);
		}

		public int ResourceCount()
		{
			// Only keys whose IsActive is true are summed. Counts for inactive resources are left
			// out.
			return resources.Where(r => r.Key.IsActive).Select(r => r.Value).Sum();
		}

		/// <summary>
		/// Resource-based costs are free only when the dictionary has no entries, so an entry whose
		/// count is 0 still makes the cost non-free. An enum value outside the listed cases returns
		/// false.
		/// </summary>
		public bool isFree
		{
			get
			{
				switch (type)
				{
					case CostType.None:
						return true;
					case CostType.CoinsOnly:
					case CostType.BucksOnly:
						return value == 0;
					case CostType.ResourcesOnly:
						return (resources.Count == 0);
					case CostType.ResourcesAndCoins:
						return (value == 0 && resources.Count == 0);
				}
				return false;
			}
		}

		public StorableType resourceType => GetResourceType();

		private StorableType GetResourceType()
		{
			// Takes the first key as the dictionary enumerates it, or the default StorableType
			// when there are no entries.
			return resources.Select(r => r.Key).FirstOrDefault();
		}

		public int GetAllAmount()
		{
			switch (type)
			{
				case CostType.None:
				case CostType.CoinsOnly:
				case CostType.BucksOnly:
					return value;
				case CostType.ResourcesOnly:
					return ResourceCount();
				case CostType.ResourcesAndCoins:
					// For example, value 100 with active resource counts 3 and 2 returns 105.
					return value + ResourceCount();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public ItemPrice ToItemPrice()
		{
			switch (type)
			{
				case CostType.None:
					return new ItemPrice();
				
				case CostType.CoinsOnly:
					return new ItemPrice(new Coins(value), level);
				
				case CostType.BucksOnly:
					return new ItemPrice(new FitBucks(value), level);
				
				case CostType.ResourcesOnly:
					return new ItemPrice {
						Level = level,
						Resources = resources?.Select(pair => new PlayerProfile.Resource(pair.Key, pair.Value)).ToList() ?? new List<PlayerProfile.Resource>()
					};
				
				case CostType.ResourcesAndCoins:
					return new ItemPrice(new Coins(value), level) {
						Resources = resources?.Select(pair => new PlayerProfile.Resource(pair.Key, pair.Value)).ToList() ?? new List<PlayerProfile.Resource>()
					};
				
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
