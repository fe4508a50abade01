/*
 * Finds a random world point inside a named zone. The room is taken by name when one is given;
 * otherwise it is the first room whose view has the zone. That room's view then generates the
 * point. A nonzero multiplier offsets the point along the person-to-point direction, and a missing
 * room or zone is logged as an error.
 */
using System.Linq;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	internal class ZoneDestinationWorldPositionGetter : WorldPositionGetterFor<ZoneDestination> {
		
		[Inject]
		public IRoomManager RoomManager { get; set; }
		
		protected override Vector3 GetWorldPositionOf(ZoneDestination destination, IPersonView forPerson) {
			var room = destination.RoomName != null ? RoomManager.Get(destination.RoomName.Value) : 
				RoomManager.AllRooms.FirstOrDefault(r => RoomManager.GetView(r.Type).HasZone(destination.ZoneName));
					
			
			if (room != null) {
				bool roomZoneExists =
					RoomManager.GetView(room.Type).GenerateRandomPointInsideZone(destination.ZoneName, out Vector3 destinationPos);
				if(roomZoneExists) {
					if(!destination.DistanceMultiplier.Equals(0)) {
						destinationPos += (destinationPos - forPerson.Position).normalized * (forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
					}
				} else {
					GalraLio.Debug.LogErrorFormat(
						$"Room Zone named '{destination.ZoneName}' not found in room '{room.Type}'.");
				}
				// When the zone is missing, this returns whatever GenerateRandomPointInsideZone
				// wrote to its out value.
				return destinationPos;
			} else {
				GalraLio.Debug.LogErrorFormat("Cannot find room with zone " + destination.ZoneName);
				return default(Vector3);
			}
		}
	}
}
