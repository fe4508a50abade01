/*
 * Declares a room's view: its name, conductor, objects, activator, floor and wall builders, and
 * its ready and activated states. It handles resizing, the expand flow from availability through
 * start to end, unlocks and transitions into the room. Zone queries give random points and zone
 * counts. Most of what the room needs from outside is raised as request events rather than called
 * directly.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// The view of a room as the club presenter and the actors see it: its objects and zones, its
    /// expand and unlock flow, and the requests it sends up.
    /// </summary>
    public interface IRoomView
    {
        string RoomName { get; }
        RoomConductor RoomConductor { get; }
        GameObject RoomObject { get; }
        GameObject ViewObject { get; }
        IRoomActivator Activator { get; }
        bool IsActivated { get; }
        bool IsReady { get; }
        DisplayMode ActorsDisplayMode { get; }
        Vector3 HomeFocusPosition { get; }
        IFloorBuilder FloorPainter { get; }
        IOuterWallsBuilder WallsBuilder { get; }

        /// <summary>
        /// Each user action and room state change is sent up as its own event, so whoever handles
        /// the room must subscribe to the ones it serves.
        /// </summary>
        event TransitionToRoomCheckRequest transitionToRoomCheckRequest;
        event RoomUnlockRequest roomUnlockRequest;
        event PrepareToExpandRequest prepareToExpandRequest;
        event StartExpandRequest startExpandRequest;
        event DeactivateRoomRequest deactivateRoomRequest;
        event ActivateRoomRequest activateRoomRequest;
        event FloorPointerClickEvent floorPointerClickEvent;
        event FloorPointerDownEvent floorPointerDownEvent;
        event FloorPointerUpEvent floorPointerUpEvent;
        event OnCannotExpandEvent onCannotExpand;
        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;

        /// <summary>
        /// Init receives the rooms presenter that owns this view.
        /// </summary>
        void Init(RoomsPresenterBase roomsPresenterPresenter);
        /// <summary>
        /// SetNewSize takes the new expand level, the size in room coordinates and the newly
        /// unlocked blocks. The animate flag chooses between an animated change and an instant one.
        /// </summary>
        void SetNewSize(int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate);
        void SetExpandAvailableState(ExpandAvailabilityState state, ITimedProcess timedProcess);
        void ShowLockedView(string message);
        void StartExpand();
        /// <summary>
        /// This takes a block index and returns whether an expand may begin there.
        /// </summary>
        bool CheckForExpandStart(int blockIndex);
        void ExpandEnded();
        void StartTransitionToRoom();
        /// <summary>
        /// This overload adds a callback that receives a bool when the transition finishes.
        /// </summary>
        void StartTransitionToRoom(Action<bool> onComplete);
        void TransitionToUnlockedRoom();
        RoomCoordinates GetBlockIndex(RoomCoordinates coords);
        RoomCoordinates GetFloorCoordinates(Vector3 worldPoint);
        /// <summary>
        /// FindPlacementOptions is optional and falls back to its default value.
        /// </summary>
        EquipmentPlacement FindFreeSpaceForEquipment(IEquipmentActor actor, FindPlacementOptions placementOptions = default);
        bool HasZone(string destinationZoneName);
        /// <summary>
        /// Both overloads return whether a point was found, so the out values hold only when the
        /// result is true.
        /// </summary>
        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position);
        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation);
        int GetRoomZonesCount(string zoneNamePrefix);
    }
}
