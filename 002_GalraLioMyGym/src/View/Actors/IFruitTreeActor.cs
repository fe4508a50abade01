using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// The view of a fruit tree in the juice bar, known by its tree name: it shows whether the tree
    /// is unlocked or can be unlocked, and how many fruits it holds and when the next one grows.
    /// </summary>
    public interface IFruitTreeActor : IActor<string>
    {
        bool unlocked { get; }
        bool canUnlock { get; }
        int unlockLevel { get; }
        Cost unlockCost { get; }
        int numFruits { get; }
        int maxFruits { get; }
        /// <summary>
        /// When the next fruit is grown (UTC).
        /// </summary>
        DateTime regenEndNextTime { get; }
        Sprite fruitTypeSprite { get; }

        void Init(IFruitTreeActorSharedDataProvider sharedDataProvider, RoomConductor roomConductor, DisplayMode displayMode,
            bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits,
            TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);

        void UpdateState(bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);
    }
}
