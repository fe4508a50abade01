using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A fruit tree of the juice bar room, known by its GameObject name (the tree name of the juice
    /// bar logic). It keeps the state the presenter gives it and shows the presenter's selection
    /// cursor while selected; taps go to the presenter through the pointer click event.
    /// </summary>
    public class FruitTreeActor : Actor<string>, IFruitTreeActor
    {
        [SerializeField]
        private Sprite fruitSprite;

        private GameObject assignedCursor;

        public bool unlocked { get; private set; }
        public bool canUnlock { get; private set; }
        public int unlockLevel { get; private set; }
        public Cost unlockCost { get; private set; }
        public int numFruits { get; private set; }
        public int maxFruits { get; private set; }
        public DateTime regenEndNextTime { get; private set; }
        public Sprite fruitTypeSprite => fruitSprite;

        public void Init(IFruitTreeActorSharedDataProvider sharedDataProvider, RoomConductor roomConductor, DisplayMode displayMode,
            bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits,
            TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            Init(sharedDataProvider, gameObject.name, roomConductor, displayMode);
            this.unlockLevel = unlockLevel;
            this.unlockCost = unlockCost;
            this.maxFruits = maxFruits;
            UpdateState(unlocked, canUnlock, numFruits, regenTotalTime, regenNextTimeLeft);
        }

        public void UpdateState(bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft)
        {
            this.unlocked = unlocked;
            this.canUnlock = canUnlock;
            this.numFruits = numFruits;
            regenEndNextTime = DateTime.UtcNow + regenNextTimeLeft;
        }

        /// <summary>
        /// The cursor (one for unlocked and one for locked trees) is shared by all trees, so it is
        /// taken on selection and hidden again on deselection.
        /// </summary>
        public override void SetSelection(bool selected)
        {
            if (currentOverheadUIIcon != null)
            {
                currentOverheadUIIcon.FrontIcon = selected;
            }

            if (assignedCursor != null)
            {
                assignedCursor.SetActive(false);
                assignedCursor = null;
            }

            if (selected)
            {
                assignedCursor = (sharedDataProvider as IFruitTreeActorSharedDataProvider)?.GetCursorObject(this);
                if (assignedCursor != null)
                {
                    assignedCursor.transform.SetParent(transform, false);
                    assignedCursor.SetActive(true);
                }
            }
        }
    }
}
