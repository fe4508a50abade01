/*
 * Spawns at room coordinates: the room's coordinate mapper turns them into a local position, and
 * the room object's transform makes it a world point. The rotation is Heading degrees about the
 * world up axis, not relative to the room.
 */
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class CoordinatesSpawnPositionGetter : BaseSpawnPositionGetterFor<CoordinatesDestination> {
		
		protected override (Vector3 position, Quaternion rotation) GetLookAtPositionOf(CoordinatesDestination destination, IRoomView room) {
			RoomCoordinates roomCoords = destination.Coordinates;
			Vector3 position = room.RoomConductor.roomObject.transform.TransformPoint(room.RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(roomCoords));
			var rotation = Quaternion.AngleAxis(destination.Heading, Vector3.up);

			return (position, rotation);
		}
	}
}
