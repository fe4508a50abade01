/*
 * Keeps the player's storage. StorageSaveModel is the saved form, and StorageData wraps it,
 * reading and writing its resources dictionary and capacity index directly, so Serialize returns
 * the same live object. Add, Remove and the total count accept only types listed in the balance
 * data's storage resources. Capacity, the neighbouring capacities and the upgrade cost are looked
 * up in DataTables storageCapacity by capacityIdx. CheckDataIntegrity drops saved entries whose
 * types are no longer listed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	[SaveComponent("Storage")]
	public class StorageSaveModel : IComponentSave
	{
		[JsonProperty]
		public int capacityIdx;
		[JsonProperty]
		public Dictionary<StorableType, int> resources = new Dictionary<StorableType, int>();
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class StorageData
	{
		/// <summary>
		/// Every property reads through this model, so changes show up in Serialize's result
		/// without copying.
		/// </summary>
		private StorageSaveModel saveModel;

		public Dictionary<StorableType, int> resources => saveModel.resources;

		public int capacityIdx
		{
			get => saveModel.capacityIdx;
			set => saveModel.capacityIdx = value;
		}

		/// <summary>
		/// The computed properties below recalculate from DataTables on every read.
		/// </summary>
		public int countTotal => GetCountTotal();

		public int capacity => GetCapacity();

		public int capacityOld => GetCapacityOld();

		public int capacityNext => GetCapacityNext();

		public string capacityNextRatioStr => countTotal + "/" + capacityNext;

		public string capacityRatioStr => countTotal + "/" + capacity;

		public float capacityRatio => GetCapacityRatio();

		public Cost capacityUpgradeCost => GetCapacityUpgradeCost();

		public bool canUpdgrade => IsUpgradable();

		public StorageData(StorageSaveModel saveModel)
		{
			this.saveModel = saveModel;
		}

		public StorageData()
		{
			this.saveModel = new StorageSaveModel();
		}

		public StorageSaveModel Serialize()
		{
			return saveModel;
		}

		public void Add(StorableType id, int value)
		{
			// Types missing from the balance storage list are rejected with an error, and nothing
			// is stored.
			if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out var item))
			{
				GalraLio.Debug.LogError($"trying to add wrong resource to storage {id}");
				return;
			}

			// Only positive amounts change storage. There is no capacity check here, so the total
			// can exceed capacity.
			if (value > 0)
			{
				if (resources.ContainsKey(id))
				{
					resources[id] += value;
				}
				else
				{
					resources.Add(id, value);
				}
			}
			else if (value == 0)
			{
				GalraLio.Debug.LogWarning("StorageData : adding zero value");
			}
			else if (value < 0)
			{
				GalraLio.Debug.LogError("StorageData : can't add negative value");
			}
		}

		public void Remove(StorableType id, int value)
		{
			if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out var item))
			{
				GalraLio.Debug.LogError($"trying to remove wrong resource to storage {id}");
				return;
			}

			if (value > 0)
			{
				if (resources.ContainsKey(id))
				{
					// Removing more than is held clamps to 0, for example 3 held minus 5 leaves 0,
					// and the key stays with value 0. An absent key is left untouched.
					resources[id] = (value <= resources[id]) ? (resources[id] - value) : 0;
				}
			}
			else if (value == 0)
			{
				GalraLio.Debug.LogWarning("StorageData : removing zero value");
			}
			else if (value < 0)
			{
				GalraLio.Debug.LogError("StorageData : can't remove negative value");
			}
		}

		public int GetResourcesCount(StorableType type)
		{
			// TryGetValue leaves count at 0 for an absent type.
			resources.TryGetValue(type, out var count);
			return count;
		}

		private int GetCountTotal()
		{
			var count = 0;
			foreach (var resource in resources)
			{
				// Stored types missing from the balance list are skipped, so they do not count
				// toward capacity.
				if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(resource.Key, out var res))
					continue;
				count += resource.Value;
			}

			return count;
		}

		private int GetCapacity()
		{
			var capacities = DataTables.instance.storageCapacity;
			// Reading capacity has a side effect: a negative index is logged and reset to 0 in the
			// save model.
			if (capacityIdx < 0)
			{
				GalraLio.Debug.LogError("storage capacityIdx < 0");
				capacityIdx = 0;
			}

			// An index past the table end uses the last row's capacity.
			if (capacityIdx >= capacities.Length)
			{
				return capacities[capacities.Length - 1].capacity;
			}
			return capacities[capacityIdx].capacity;
		}

		private int GetCapacityOld()
		{
			var capacities = DataTables.instance.storageCapacity;
			// Index 0 has no previous row, so 0 is returned.
			if (capacityIdx == 0)
			{
				return 0;
			}

			return capacities[capacityIdx - 1].capacity;
		}

		private int GetCapacityNext()
		{
			var capacities = DataTables.instance.storageCapacity;
			// Returns 0 when there is no next row, and capacityNextRatioStr then reads like 120/0.
			if (capacityIdx + 1 < capacities.Length)
			{
				return capacities[capacityIdx + 1].capacity;
			}

			return 0;
		}

		private Cost GetCapacityUpgradeCost()
		{
			var capacities = DataTables.instance.storageCapacity;

			if (capacityIdx < 0)
			{
				GalraLio.Debug.LogError("storage capacityIdx < 0");
				capacityIdx = 0;
			}

			// Returns null when already at the last row, which matches canUpdgrade being false.
			var idx = capacityIdx + 1;
			if (idx >= capacities.Length)
			{
				return null;
			}

			return CreateCost(capacities[idx]);
		}

		private bool IsUpgradable()
		{
			var capacities = DataTables.instance.storageCapacity;
			return capacityIdx + 1 < capacities.Length;
		}

		private Cost CreateCost(StorageCapacity item)
		{
			// Maps resource_1 through resource_4 to Saw, ProductionHelmet, Ink and Hammer in that
			// order, adding only positive amounts.
			var cost = new Cost();
			cost.type = Cost.CostType.ResourcesOnly;
			if (item.resource_1 > 0)
			{
				cost.resources.Add(Storable.OfType<Saw>(), item.resource_1);
			}

			if (item.resource_2 > 0)
			{
				cost.resources.Add(Storable.OfType<ProductionHelmet>(), item.resource_2);
			}

			if (item.resource_3 > 0)
			{
				cost.resources.Add(Storable.OfType<Ink>(), item.resource_3);
			}

			if (item.resource_4 > 0)
			{
				cost.resources.Add(Storable.OfType<Hammer>(), item.resource_4);
			}

			return cost;
		}

		private float GetCapacityRatio()
		{
			// A zero capacity would divide by zero, so it is reported as full with a ratio of 1.
			if (capacity == 0)
			{
				GalraLio.Debug.LogError(
					"Storage capacity can't be zero");
				return 1.0f;
			}

			// For example, 150 stored with capacity 200 gives 0.75, while 250 stored is clamped to
			// 1 with a warning.
			var coefficient = (float)countTotal / capacity;
			if (coefficient < 0.0f)
			{
				GalraLio.Debug.LogError(
					"Storage capacity ratio can't be negative");
				return 0.0f;
			}

			if (coefficient > 1.0f)
			{
				GalraLio.Debug.LogWarning(
					"Storage capacity ratio > 1");
				return 1.0f;
			}

			return (float)coefficient;
		}

		public void CheckDataIntegrity()
		{
			// Loops over a snapshot list, because removing from the dictionary while enumerating
			// it would throw.
			foreach (var resource in new List<KeyValuePair<StorableType, int>>(resources))
			{
				if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(resource.Key, out var res))
				{
					GalraLio.Debug.LogWarningFormat($"CheckDataIntegrity: Removing disabled resource '{resource.Key}' from resources list.");
					resources.Remove(resource.Key);
				}
			}	
		}
	}
}
