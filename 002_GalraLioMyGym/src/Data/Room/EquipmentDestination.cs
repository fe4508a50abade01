using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
	/// <summary>
	/// Destination pointing at a piece of equipment by id, with an optional exercise tier.
	/// </summary>
	[System.Serializable]
	public class EquipmentDestination : Destination
	{
		/// <summary>
		/// An exerciseTier of -1 is the default when no tier is given.
		/// </summary>
		public EquipmentDestination(IEquipmentInfo equipmentInfo, int exerciseTier = -1, float distanceMultiplier = 0f) : base(distanceMultiplier)
		{
			EquipmentId = equipmentInfo.id;
			ExerciseTier = exerciseTier;
		}

		public int ExerciseTier { get; }
		public int EquipmentId { set; get; }

		/// <summary>
		/// When set, the character goes to the equipment's closest navigation point with this name
		/// prefix instead of its approach point for the exercise tier.
		/// </summary>
		public string NavPointNamePrefix { get; set; }

		/// <summary>
		/// Reported as dynamic, unlike fixed destinations.
		/// </summary>
		public override bool IsDynamic => true;
	}
}
