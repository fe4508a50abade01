/*
 * Defines the daily bonus save component, which stores the bonus data and its item logic objects,
 * plus three plain JSON-mapped classes for a day's status and a bonus item's reward.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Data.DailyBonus;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
	[SaveComponent ("DailyBonus")]
	public class DailyBonusSaveModel : IComponentSave
	{
		/// <summary>
		/// These public fields have no JsonProperty attribute, so the serializer's contract
		/// resolver decides their JSON names.
		/// </summary>
		public DailyBonusDataNew data;
		public DailyBonusItemLogicNew[] items;
	}

	/// <summary>
	/// Unlike DailyBonusSaveModel, this class has no SaveComponent attribute and does not implement
	/// IComponentSave.
	/// </summary>
	public class DailyBonusInfo
	{
		[JsonProperty ("dayNumber")]
		public int DayNumber {
			get;
			set;
		}

		[JsonProperty ( "acceptedByUser" )]
		public bool AcceptedByUser {
			get;
			set;
		}
	}

	public class DailyBonusItem
	{
		[JsonProperty ( "data" )]
		public DailyBonusItemData Data {
			get;
			set;
		}
	}

	public class DailyBonusItemData
	{
		[JsonProperty ( "reward" )]
		public Cost Reward {
			get;
			set;
		}

		[JsonProperty ( "claimed" )]
		public bool Claimed {
			get;
			set;
		}
	}
}
