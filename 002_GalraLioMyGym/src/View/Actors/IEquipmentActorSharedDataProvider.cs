using GalraLio.MyGym.View.Actors.Events;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// What the equipment presenter shares with all equipment actors: the one movement marker
    /// shown under the equipment being moved, and the animator parameter that selects an exercise.
    /// </summary>
    public interface IEquipmentActorSharedDataProvider : IActorSharedDataProvider
    {
        EquipmentMovementMarker movementMarker { get; }
        int animationSelectorParameterHash { get; }
    }
}
