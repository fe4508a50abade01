using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	/// <summary>
	/// World-position getter for standing near another character.
	/// </summary>
	public class PersonDestinationWorldPositionGetter : WorldPositionGetterFor<PersonDestination> {
		[Inject]
		public strange.extensions.injector.impl.LazyInject<IActorsProvider> ActorsProvider { get; set; }

		protected override Vector3 GetWorldPositionOf(PersonDestination personDestination, IPersonView forActor) {
			// The mover's own radius is passed as the other agent's radius, so both terms of the
			// sum use the same value.
			return GetNearestWorldPoint(forActor,
				ActorsProvider.Value.GetCharacterActorBy(personDestination.CharacterId).position,
				forActor.NavigationAgentRadius,
				personDestination.DistanceMultiplier);
		}

		/// <summary>
		/// With a zero multiplier the person's current position is returned, so the person stays
		/// put. Otherwise the point lies on the person's side of the target at (r1 + r2) * multiplier
		/// from the target; for example radii 0.5 and 0.5 with multiplier 1 give 1 unit.
		/// </summary>
		public Vector3 GetNearestWorldPoint(IPersonView person, Vector3 position, float otherAgentRadius, float distanceMultiplier) {
			Vector3 destination = person.Position;
			if(distanceMultiplier != 0) {
				Vector3 diff = position - person.Position;

				var destinationRadius = (otherAgentRadius * distanceMultiplier) + (person.NavigationAgentRadius * distanceMultiplier);
				destination = position - (diff.normalized * destinationRadius);
			}
			return destination;
		}
	}
}
