/*
 * Base presenter for the juice bar room. In Awake it looks up the juice bar room view, indexes the
 * fruit tree actors found under its room object by GameObject name, and finds the juice tray root
 * under its view object. Subclasses implement tree setup, tree updates and cursor objects, while
 * the virtual UI hooks do nothing by default. When a juice is consumed at some equipment, a drink
 * prefab for that juice type is spawned under the tray child named after the equipment. When
 * consumption ends, that child's contents are destroyed. The consume callbacks depend on the
 * fields that Awake fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    public abstract class PresentationJuiceBarBase : BasePresenter<PresentationJuiceBarBase, LogicJuiceBar>, IFruitTreeActorSharedDataProvider
    {
        /// <summary>
        /// Name of the child searched for at any depth under the room's view object; its children
        /// are placement points named after equipment.
        /// </summary>
        private static readonly string juiceTraysRootObjectName = "_JuiceTrays";

        [SerializeField, Header("Juice drinks")]
        protected JuiceBarDrinkPrefabs juiceDrinks;
        protected IRoomView juiceBarRoomView;
        /// <summary>
        /// Stays null when the room is missing or has no fruit tree actors, so every reader checks
        /// it for null first.
        /// </summary>
        protected Dictionary<string, IFruitTreeActor> actors;
        protected Transform juiceTraysRoot;

        public abstract void InitTree(string name, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);
        public abstract void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);
        public abstract GameObject GetCursorObject(IFruitTreeActor actor);

        protected override void Awake()
        {
            base.Awake();

            // If no juice bar room exists, actors and juiceTraysRoot both stay null.
            juiceBarRoomView = clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.JuiceBar);

            if (juiceBarRoomView != null && juiceBarRoomView.RoomObject)
            {
                // Passing true includes actors on inactive GameObjects.
                var actors = juiceBarRoomView.RoomObject.GetComponentsInChildren<IFruitTreeActor>(true);

                if (actors != null && actors.Length > 0)
                {
                    // Grouping by name keeps only the first actor for each name, so ToDictionary
                    // cannot throw on duplicate keys; two trees both named "Tree" become one
                    // entry.
                    this.actors = actors.GroupBy(x => x.gameObject.name).Select(group => group.FirstOrDefault()).ToDictionary(k => k.gameObject.name, v => v);
                }

                // The tray root is searched under ViewObject, whereas the actors come from
                // RoomObject.
                juiceTraysRoot = juiceBarRoomView.ViewObject.transform.FindDeepChild(juiceTraysRootObjectName);
            }
        }

        public virtual void BuyShortageOfFruits(JuiceRecipesTableData recipe) { }

        public virtual void UpdateMakeJuice() { }

        public virtual void SelectFruitTreeByIndex(int index) { }

        public virtual void ShowMakeJuiceUI() { }

        internal void OnJuiceConsumeStarted(int personId, int equipmentId, StorableType juiceType)
        {
            // Both the character and the equipment must resolve, otherwise the call returns
            // without logging.
            var character = characterInteractionProvider.GetCharacterActorBy(personId);
            if (character == null) return;

            var equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipment == null) return;

            var equipmentName = equipment.equipmentInfo.staticEquipmentName;

            var placementPoint = juiceTraysRoot.FindDeepChild(equipmentName);
            if (placementPoint != null)
            {
                // Takes the first configured entry whose storable_id equals the juice type's Id;
                // it is null when no entry matches.
                var prefab = juiceDrinks.array.Where(x => x.storable_id == juiceType.Id).Select(x => x.prefab).FirstOrDefault();
                if (prefab != null)
                {
                    // Passing false for worldPositionStays makes the prefab's own local position
                    // and rotation relative to the placement point.
                    GameObject.Instantiate(prefab, placementPoint, false);
                }
                else
                {
                    Debug.LogWarningFormat("No prefab set for Juice Type '{0}' in the 'Juice Drinks' list.", juiceType);
                }
            }
            else
            {
                Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, juiceBarRoomView.ViewObject.name, juiceTraysRootObjectName);
            }
        }

        internal void OnJuiceConsumeEnded(int personId, int equipmentId)
        {
            var character = characterInteractionProvider.GetCharacterActorBy(personId);
            if (character == null) return;

            var equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipment == null) return;

            var equipmentName = equipment.equipmentInfo.staticEquipmentName;

            var placementPoint = juiceTraysRoot.FindDeepChild(equipmentName);
            if (placementPoint != null)
            {
                // Every child of the placement point is removed, not only the drink spawned by
                // OnJuiceConsumeStarted; Unity defers Destroy, so the loop can iterate while
                // destroying.
                foreach (Transform child in placementPoint)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }
            else
            {
                Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, juiceBarRoomView.ViewObject.name, juiceTraysRootObjectName);
            }
        }

        /// <summary>
        /// Reads the room's current display mode and pushes it to each indexed actor; does nothing
        /// when there are no actors.
        /// </summary>
        protected void UpdateActorsDisplayMode(string roomName)
        {
            if (actors != null)
            {
                var displayMode = juiceBarRoomView.ActorsDisplayMode;
                foreach (var actor in actors.Values)
                {
                    actor.SetDisplayMode(displayMode);
                }
            }
        }
    }
}
