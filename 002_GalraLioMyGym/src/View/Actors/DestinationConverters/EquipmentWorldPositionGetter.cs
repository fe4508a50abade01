/*
 * Resolves an equipment destination to a world point. The equipment actor is looked up by id
 * through a lazily injected provider. Without a nav point prefix, the closest approaching point
 * for the exercise tier is used; with a prefix, the closest matching navigation point is used.
 * Both searches start from the person's position and navigation area mask. A nonzero multiplier
 * then offsets the point along the person-to-point direction.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	internal class EquipmentWorldPositionGetter : WorldPositionGetterFor<EquipmentDestination> {
		[Inject]
		public strange.extensions.injector.impl.LazyInject<IEquipmentInteractionProvider> EquipmentInteractionProvider { get; set; }

		protected override Vector3 GetWorldPositionOf(EquipmentDestination destination, IPersonView forPerson) {
			IEquipmentActor equipmentActor = EquipmentInteractionProvider.Value.GetEquipmentActor(destination.EquipmentId);
			if (equipmentActor != null) {
				Vector3 destinationPos;

				if (destination.NavPointNamePrefix == null) {
					destinationPos = equipmentActor.GetClosestApproachingPoint(forPerson.Position, forPerson.NavigationAreaMask, destination.ExerciseTier)
						.position;
				} else {
					destinationPos = equipmentActor.GetClosestNavigationPoint(forPerson.Position, forPerson.NavigationAreaMask, destination.NavPointNamePrefix)
						.position;
				}

				if(destination.DistanceMultiplier != 0) {
					destinationPos += (destinationPos - forPerson.Position).normalized * (forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
				}

				return destinationPos;
			}

			// An unknown equipment id is logged and Vector3.zero is returned rather than an error.
			GalraLio.Debug.LogFormat("Equipment actor with id {0} not found! Cannot move to equipment.", destination.EquipmentId);
			return default(Vector3);
		}
	}
}
