/*
 * Style bar built on HudSlider that reads all its values from the room capacity logic for the Pool
 * room type. It redraws whenever style is updated and once when the game starts. Unlike the
 * experience bar, it does not redraw when shown.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Rooms.Facade;
using Room = GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class StyleHudSlider : HudSlider
    {
        [Inject]
        public IRoomManager LogicRoomManager { get; set; }

        [Inject]
        public StyleUpdated StyleUpdated { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        protected override int Total
        {
            // Total style points for the Pool room, which Redraw tweens to from the previous
            // total.
            get { return LogicRoomManager.RoomCapacity.GetTotalStylePoints(Room.RoomType.Pool, -1); }
        }

        protected override int Normalized(float value)
        {
            // Each query casts the tweened float to int, so fractional tween steps map to the same
            // whole point.
            return LogicRoomManager.RoomCapacity.GetNormalStylePoints(Room.RoomType.Pool, (int)value);
        }

        protected override int Ceil(float value)
        {
            return LogicRoomManager.RoomCapacity.GetNormalStylePointsMax(Room.RoomType.Pool, (int)value);
        }

        protected override int Level(float value)
        {
            return LogicRoomManager.RoomCapacity.GetStyleLevel((int)value);
        }

        protected override bool IsMaximum(float value)
        {
            return LogicRoomManager.RoomCapacity.IsMaxStyleLevel(Room.RoomType.Pool, (int)value);
        }

        protected override void Start()
        {
            base.Start();
            StyleUpdated.AddListener(OnStyleUpdated);
            // AddOnce detaches the handler after it runs, so only the first GameStarted dispatch
            // triggers a redraw here.
            GameStarted.AddOnce(OnGameStarted);
        }

        private void OnGameStarted(bool isInitialSave)
        {
            // Ignores isInitialSave and redraws the same way a style update does.
            OnStyleUpdated();
        }

        private void OnStyleUpdated()
        {
            Redraw();
        }
    }
}
