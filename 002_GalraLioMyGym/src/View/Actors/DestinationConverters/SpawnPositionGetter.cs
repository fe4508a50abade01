/*
 * Gets the spawn getter for the destination's type from the injected factory and returns that
 * getter's position and rotation for the given actor and room.
 */
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class SpawnPositionGetter : ISpawnPositionGetter {
		[Inject]
		public SpawnPositionGetterFactory Factory { get; set; }

		public (Vector3 position, Quaternion rotation) GetSpawnPositionFor(Destination destination, ICharacterActor forActor,
			IRoomView room) {
			return Factory.GetterFor(destination).GetSpawnPositionFor(destination, forActor, room);
		}
	}
}
