/*
 * Spawns at a random point and rotation inside a named zone of the given room, as generated by the
 * room view. Unlike the world position getters, a null or empty zone name, or a zone the room
 * lacks, throws an exception instead of logging.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class ZoneSpawnPositionGetter : BaseSpawnPositionGetterFor<ZoneDestination> {
		protected override (Vector3 position, Quaternion rotation) GetLookAtPositionOf(ZoneDestination destination, IRoomView room) {
			if (!string.IsNullOrEmpty(destination.ZoneName)) {
				bool zoneExists = room.GenerateRandomPointInsideZone(destination.ZoneName, out Vector3 positionInZone, out Quaternion positionRotation);
				if (zoneExists) {
					return (positionInZone, positionRotation);
				} else {
					throw new Exception($"Room Zone named '{destination.ZoneName}' not found in a room '{room.RoomName}'.");
				}
			} else {
				throw new Exception($"Empty room zone name in a '{room.RoomName}'!");
			}
		}
	}
}
