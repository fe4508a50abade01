/*
 * Tells the injected room manager to start filling its queues, then finishes at once. The step
 * neither waits for the filling nor undoes it.
 */
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class StartQueuesFillingStep : TutorialStep
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            RoomManager.StartQueuesFilling();

            Finish();
        }
    }
}
