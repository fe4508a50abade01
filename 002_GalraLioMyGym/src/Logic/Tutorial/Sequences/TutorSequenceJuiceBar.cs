using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    /// <summary>
    /// The juice bar walk-through, run by the juice bar scenario: go to the juice bar, collect
    /// fruits from the first tree, order a juice and claim it. While it runs, skipping a fruit tree
    /// or a juice order is free (FruitTreeLogic and JuiceOrderLogic check for this sequence).
    /// </summary>
    public class TutorSequenceJuiceBar : TutorSequenceBase
    {
        private readonly UnityEvent fruitCollected = new UnityEvent();
        private readonly UnityEvent juiceOrdered = new UnityEvent();
        private readonly UnityEvent juiceClaimed = new UnityEvent();

        private Room room;

        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }

        public override string ID => "TutorSequenceJuiceBar";

        public override bool NeedBlockHUD => true;

        /// <summary>
        /// Fails when the gym has no juice bar room.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            room = RoomManager.Get<JuiceBarRoom>();
            return room != null;
        }

        public override void Start()
        {
            AddStep()
                .DebugName("Go to the juice bar")
                .Do(() =>
                {
                    if (RoomManager.ActiveRoom != room)
                    {
                        RoomManager.TryTransitTo(RoomType.JuiceBar);
                    }
                })
                .Until(() => RoomManager.ActiveRoom == room);

            AddStep()
                .DebugName("Collect fruits")
                .ShowOverheadArrowAt(() => Presenter.GetFruitTreeActor(0)?.defaultWorldPositionProvider, new Vector3(0, 50, 0))
                .Subscribe(() => LogicJuiceBar.onFruitCollected += OnFruitCollected,
                           () => LogicJuiceBar.onFruitCollected -= OnFruitCollected)
                .Until(fruitCollected);

            AddStep()
                .DebugName("Make juice")
                .Do(LogicJuiceBar.ShowMakeJuiceUI)
                .Subscribe(() => LogicJuiceBar.onJuiceAddInOrder += juiceOrdered.Invoke,
                           () => LogicJuiceBar.onJuiceAddInOrder -= juiceOrdered.Invoke)
                .Until(juiceOrdered);

            AddStep()
                .DebugName("Claim juice")
                .Subscribe(() => LogicJuiceBar.onJuiceOrderClaim += juiceClaimed.Invoke,
                           () => LogicJuiceBar.onJuiceOrderClaim -= juiceClaimed.Invoke)
                .Until(juiceClaimed);

            base.Start();
        }

        private void OnFruitCollected(string fruitTreeName, int count)
        {
            fruitCollected.Invoke();
        }
    }
}
