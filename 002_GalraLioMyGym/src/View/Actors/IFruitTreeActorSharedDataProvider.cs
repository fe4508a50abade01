using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// What the juice bar presenter shares with its fruit tree actors: the selection cursor shown
    /// on a tree (one for unlocked and one for locked trees).
    /// </summary>
    public interface IFruitTreeActorSharedDataProvider : IActorSharedDataProvider
    {
        GameObject GetCursorObject(IFruitTreeActor actor);
    }
}
