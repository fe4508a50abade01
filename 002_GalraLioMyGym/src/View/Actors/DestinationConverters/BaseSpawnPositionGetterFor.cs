/*
 * Base for spawn position getters bound to one destination type T: the untyped call casts the
 * destination to T and forwards it, with the room, to the subclass's GetLookAtPositionOf, dropping
 * the actor argument. CanHandleType reports T for handler selection.
 */
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public abstract class BaseSpawnPositionGetterFor<T>
		: ISpawnPositionGetter where T : Destination {
		protected abstract (Vector3 position, Quaternion rotation) GetLookAtPositionOf(T destination, IRoomView room);

		public (Vector3 position, Quaternion rotation) GetSpawnPositionFor(Destination destination, ICharacterActor forActor, IRoomView room) {
			return GetLookAtPositionOf((T)destination, room);
		}

		#region ICanHandle implementation

		public System.Type CanHandleType => typeof(T);

		public ISpawnPositionGetter Self => this;

		#endregion
	}
}
