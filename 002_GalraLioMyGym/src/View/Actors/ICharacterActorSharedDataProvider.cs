using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
	/// <summary>
	/// What the character presenter shares with all character bodies: the selection cursors and
	/// the world point of a destination for a given body.
	/// </summary>
	public interface ICharacterActorSharedDataProvider : IActorSharedDataProvider
	{
		GameObject GetCursorObject(CharacterCursorType type);
		bool GetWorldPositionForDestination(IPersonView forPerson, Destination destination, out Vector3 worldPosition);
	}

	public enum CharacterCursorType
	{
		Select
	}
}
