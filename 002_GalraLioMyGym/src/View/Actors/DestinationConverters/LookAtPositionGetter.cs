using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	/// <summary>
	/// Look-at getters by destination type; none is registered yet, so every destination falls
	/// back to its walking point (see LookAtPositionGetter).
	/// </summary>
	public class LookAtPositionGetterFactory : BaseHandlerFactoryOf<ILookAtPositionGetter> {
		protected override ICanHandle<ILookAtPositionGetter>[] Handlers { get; } = new ICanHandle<ILookAtPositionGetter>[0];
	}

	/// <summary>
	/// A character looks at the point given by the look-at getter of the destination's type, or
	/// else at the point it would walk to for that destination.
	/// </summary>
	public class LookAtPositionGetter : ILookAtPositionGetter {
		[Inject]
		public LookAtPositionGetterFactory Factory { get; set; }

		[Inject]
		public IWorldPositionGetter WorldPositionGetter { get; set; }

		public Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor) {
			if (Factory != null && Factory.TryGetterFor(destination, out var getter))
				return getter.GetLookAtPositionFor(destination, forActor);
			return WorldPositionGetter.GetWorldPositionOf(destination, forActor as IPersonView);
		}
	}
}
