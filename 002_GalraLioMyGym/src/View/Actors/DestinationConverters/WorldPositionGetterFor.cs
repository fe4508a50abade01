/*
 * Typed base for world position getters: the interface call casts the destination to T, so a
 * destination of another type throws InvalidCastException, and forwards it to the subclass.
 * CanHandleType exposes T for factory selection.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public abstract class WorldPositionGetterFor<T> : IWorldPositionGetter where T : Destination {
		protected abstract Vector3 GetWorldPositionOf(T destination, IPersonView forPerson);

		public Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson) {
			return GetWorldPositionOf((T)destination, forPerson);
		}

		#region ICanHandle implementation

		public System.Type CanHandleType => typeof(T);

		public IWorldPositionGetter Self => this;

		#endregion
	}
}
