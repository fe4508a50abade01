/*
 * Declares the view of one placed piece of equipment. It exposes the footprint the room uses for
 * placement: the plain size, the size after rotation, the wall sizes with their margins, and the
 * shifts. It also exposes the edit, repair, lock and selection states. Characters ask it for
 * navigation points to approach, use and leave it, and placement changes go out through an event.
 */
using System;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// The view of a placed piece of equipment: its footprint and placement in the room, its edit,
    /// repair and selection looks, and the points characters use it from.
    /// </summary>
    public interface IEquipmentActor : IActor<int>
    {
        IEquipmentInfo equipmentInfo { get; }
        string name { get; }
        int estateType { get; }
        EquipmentPlacement placement { get; }
        PlacementResult placementState { get; }
        RoomCoordinates size { get; }
        /// <summary>
        /// The oriented values are the counterparts of size and wall size after the placement's
        /// rotation is applied.
        /// </summary>
        RoomCoordinates orientedSize { get; }
        RoomCoordinates wallSize { get; }
        RoomCoordinates wallSizeWithMargin { get; }
        RoomCoordinates orientedWallSizeWithMargin { get; }
        RoomCoordinates wallPositionWithMargin { get; }
        Vector3 shift { get; }
        Vector3 shiftRotated { get; }
        bool occupiesFloorSpace { get; }
        bool wallMounted { get; }
        bool initiallyLocked { get; }
        bool editable { get; }
        bool selectable { get; }
        int showAtLevel { get; }
        int layer { get; set; }
        SkinnedMeshRenderer skinnedMeshRenderer { get; }
        /// <summary>
        /// These two members are set-only: the presenter drives the animation but cannot read it
        /// back.
        /// </summary>
        int selectedEquipmentAnimation { set; }
        float animationSpeed { set; }
        bool useDragThreshold { get; set; }
        EquipmentActorDragEvent dragEvent { get; }

        event EquipmentActorPlacementUpdated onEquipmentActorPlacementUpdated;

        void Init(
            IEquipmentActorSharedDataProvider sharedDataProvider,
            int id,
            IEquipmentInfo equipmentInfo,
            RoomConductor roomConductor,
            DisplayMode displayMode,
            GameObject genericDeliveryImpostorPrefab,
            GameObject genericRepairOrLockedMarkerPrefab,
            EquipmentActorSettings actorSettings);
        void SetPlacement(EquipmentPlacement newPlacement);
        void ResetPlacement();
        void SetEditMode(Boolean editMode, Boolean editThisObject);
        void SetRepairMode(Boolean repair);
        void SetWrongPlacementHighlight(float resetTime);
        void StartedUnlocking();
        void UpdateAvailability();
        void ChangeExerciseSpeed(float speed);
        /// <summary>
        /// Starting use takes the character's transform and the exercise tier, and returns the
        /// point the character works from.
        /// </summary>
        NavigationPoint StartUsingEquipment(Transform characterTransform, int exerciseTier);
        void StopUsingEquipment();
        NavigationPoint GetLeavingPoint(Vector3 fromPosition, int areaMask);
        /// <summary>
        /// Approach points depend on the tier, while leaving points do not. All of these lookups
        /// filter by a navigation area mask.
        /// </summary>
        NavigationPoint GetClosestApproachingPoint(Vector3 fromPosition, int areaMask, int exerciseTier);
        NavigationPoint GetClosestNavigationPoint(Vector3 fromPosition, int areaMask, string namePrefix);
        /// <summary>
        /// This value is nullable, so it can be absent when no approach point has been found yet.
        /// </summary>
        NavigationPoint? GetLastClosestApproachingPoint();
    }
}
