/*
 * Turns coordinates into a world point through the person and, for a nonzero multiplier, pushes
 * the point along the person-to-point direction.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class CoordinatesWorldPositionGetter : WorldPositionGetterFor<CoordinatesDestination> {
		
		protected override Vector3 GetWorldPositionOf(CoordinatesDestination destination, IPersonView forPerson) {
			Vector3 destinationPos = forPerson.ConvertRoomCoordinatesToWorldPoint(destination.Coordinates);
			// With radius 0.5 and multiplier 2 the point moves 1 unit farther from the person; a
			// negative multiplier pulls it closer.
			if(destination.DistanceMultiplier != 0) {
				destinationPos += (destinationPos - forPerson.Position).normalized * 
					(forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
			}
			return destinationPos;
		}
	}
}
