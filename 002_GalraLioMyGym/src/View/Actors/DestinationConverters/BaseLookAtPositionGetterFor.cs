/*
 * Base for look-at getters bound to one destination type: the untyped interface call casts the
 * destination to T and forwards it to the subclass. CanHandleType exposes T so that a handler
 * factory can select this getter.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public abstract class BaseLookAtPositionGetterFor<T>
		: ILookAtPositionGetter where T : Destination {
		protected abstract Vector3 GetLookAtPositionOf(T destination, ICharacterActor forActor);

		public Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor) {
			return GetLookAtPositionOf((T)destination, forActor);
		}

		#region ICanHandle implementation

		public System.Type CanHandleType => typeof(T);

		public ILookAtPositionGetter Self => this;

		#endregion
	}
}
