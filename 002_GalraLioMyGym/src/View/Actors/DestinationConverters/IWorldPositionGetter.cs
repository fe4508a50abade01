using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	/// <summary>
	/// World point a body should go to for a destination.
	/// </summary>
	public interface IWorldPositionGetter : ICanHandle<IWorldPositionGetter> {
		Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson);
	}

	/// <summary>
	/// Where (and facing which way) a character appears for a spawn destination.
	/// </summary>
	public interface ISpawnPositionGetter : ICanHandle<ISpawnPositionGetter> {
		(Vector3 position, Quaternion rotation) GetSpawnPositionFor(Destination destination, ICharacterActor forActor = null, View.Rooms.IRoomView room = null);
	}

	/// <summary>
	/// World point a character looks at for a destination.
	/// </summary>
	public interface ILookAtPositionGetter : ICanHandle<ILookAtPositionGetter> {
		Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor);
	}
}
