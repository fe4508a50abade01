/*
 * Concrete juice bar presenter. It forwards tree initialisation and state updates to the fruit
 * tree actor of the same name, and logs a warning when no such actor exists. Whenever the juice
 * bar room is activated or deactivated, it refreshes the actors' display mode. It subscribes to
 * the room events in Start and unsubscribes in OnDestroy. It provides no cursor object.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Juice Bar Demo")]
    [DisallowMultipleComponent]
    public class PresentationJuiceBarDemo : PresentationJuiceBarBase
    {
        protected override void Start()
        {
            base.Start();

            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribing stops the provider from calling handlers on a destroyed component.
            clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
        }

        public override void InitTree(string name, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, System.TimeSpan regenTotalTime, System.TimeSpan regenNextTimeLeft)
        {
            IFruitTreeActor tree;
            if (actors != null && actors.TryGetValue(name, out tree))
            {
                // Passes this presenter as the actor's shared data provider, along with the room's
                // conductor and its current display mode.
                tree.Init(this, juiceBarRoomView.RoomConductor, juiceBarRoomView.ActorsDisplayMode, unlocked, canUnlock, unlockLevel, unlockCost, numFruits, maxFruits, regenTotalTime, regenNextTimeLeft);
            }
            else
            {
                Debug.LogWarningFormat("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", name);
            }
        }

        public override void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits, System.TimeSpan regenTotalTime, System.TimeSpan regenNextTimeLeft)
        {
            IFruitTreeActor tree;
            if (actors != null && actors.TryGetValue(name, out tree))
            {
                // Only the changing state is sent here; the unlock level, cost and maximum fruit
                // count come from InitTree.
                tree.UpdateState(unlocked, canUnlock, numFruits, regenTotalTime, regenNextTimeLeft);
            }
            else
            {
                Debug.LogWarningFormat("There's no Juice Bar tree actor with a name '{0}' in a RoomObject of JuiceBar.", name);
            }
        }

        public override GameObject GetCursorObject(IFruitTreeActor actor) { return null; }

        private void OnRoomActivatedEvent(string roomName)
        {
            // Room events fire for every room, so only events whose name matches the juice bar
            // room trigger a refresh.
            if (roomName == juiceBarRoomView.RoomName)
            {
                UpdateActorsDisplayMode(roomName);
            }
        }

        private void OnRoomDeactivatedEvent(string roomName)
        {
            if (roomName == juiceBarRoomView.RoomName)
            {
                UpdateActorsDisplayMode(roomName);
            }
        }
    }
}
