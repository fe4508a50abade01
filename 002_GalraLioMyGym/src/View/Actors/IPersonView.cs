using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.NavigationHelpers;
using UnityEngine;
using UnityEngine.AI;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A character body in the world, whether a gym character actor or a persona view: where it
    /// is, how it walks and how it looks.
    /// </summary>
    public interface IPersonView
    {
        Vector3 Position { get; }
        GameObject GameObject { get; }
        PersonAppearance Appearance { get; }
        NavMeshAgent NavMeshAgent { get; }
        NavigationController NavigationController { get; }
        int NavigationAreaMask { get; }
        float NavigationAgentRadius { get; }
        CharacterActorSettings ActorSettings { get; }
        RuntimeCharacterSetupData RuntimeCharacterSetupData { get; }

        Vector3 ConvertRoomCoordinatesToWorldPoint(RoomCoordinates coordinates);
    }
}
