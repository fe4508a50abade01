/*
 * Tutorial step that animates the camera to a room looked up by RoomType's ToString text, skipping
 * the movement if that room is already active.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Rooms.Facade;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras{
    public class MoveCameraToRoomStep : TutorialStep
    {
        public FsmEvent FinishEvent;
        public FsmFloat Zoom;
        public FsmFloat Rotation;

        public Data.Room.RoomType RoomType;
        public bool UseTransform;

        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            string roomName = RoomType.ToString();
            // Already there: FinishEvent is fired and the step finished without any movement.
            if(Presenter.clubInteractionProvider.activeRoomName == roomName) {
                Fsm.Event(FinishEvent);
                Finish();
                return;
            }
            
            IRoomView roomView = Presenter.clubInteractionProvider.GetRoom(roomName);
            
            // Prefers a world position provider found under the room object's parent; without one,
            // the room object's own position is used.
            Vector3? targetPosition = roomView.RoomObject.transform.parent.GetComponentInChildren<IWorldPositionProvider>()?.GetWorldPosition();
            Vector3 position = targetPosition.HasValue ? targetPosition.GetValueOrDefault() : roomView.RoomObject.transform.position;

            // UseTransform overrides the provider and always targets the room object's position.
            if (UseTransform)
            {
                position = roomView.RoomObject.transform.position;
            }
            var movement = new CameraMovement
            {
                Position = position,
                OnComplete = result =>
                             {
                                 Fsm.Event(FinishEvent);
                             }
            };

            // Unset FSM variables leave zoom and rotation off the movement.
            if (!Zoom.IsNone)
            {
                movement.Zoom = Zoom.Value;
            }

            if (!Rotation.IsNone)
            {
                movement.Rotation = Rotation.Value;
            }

            GalraLio.Debug.Log(string.Format("starting {0}", movement.GetHashCode()));
            CameraController.instance.Animate(movement);
        }
    }
}
