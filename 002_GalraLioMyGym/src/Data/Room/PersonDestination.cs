using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
	/// <summary>
	/// Destination next to another character, which may move meanwhile.
	/// </summary>
	public class PersonDestination : Destination
	{
		public int CharacterId { get; }

		public override bool IsDynamic => true;

		public PersonDestination(GalraLio.MyGym.Logic.Persons.Person person, float distanceMultiplier = 1f) : base(distanceMultiplier)
		{
			CharacterId = person.id;
		}

		public override string ToString() => $"Person: [{CharacterId}]";
	}
}
