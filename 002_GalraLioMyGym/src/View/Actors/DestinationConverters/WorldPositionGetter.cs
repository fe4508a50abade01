/*
 * Looks up the getter for the destination's type through the injected factory and forwards the
 * call to it.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class WorldPositionGetter : IWorldPositionGetter {
		[Inject]
		public WorldPositionGetterFactory Factory { get; set; }

		public Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson) {
			return Factory.GetterFor(destination).GetWorldPositionOf(destination, forPerson);
		}
	}
}
