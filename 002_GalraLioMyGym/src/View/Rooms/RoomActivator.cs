/*
 * Keeps the active state a caller asks for apart from what the room view actually shows. While
 * global view is on, the view is forced inactive and the requested state is remembered; when
 * global view turns off, that state is restored. View must be assigned before the signal fires or
 * SetActiveState is called.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.View.Rooms
{
    public class RoomActivator : IRoomActivator
    {
        private bool isActiveBehindGlobalView;

        public RoomView View { get; set; }

        [Inject]
        public GlobalViewData GlobalViewData { get; set; }

        [Inject]
        public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            SwitchGlobalViewSignal.AddListener(OnGlobalViewSwitched);
        }

        private void OnGlobalViewSwitched(bool isGlobalViewEnabled)
        {
            // The view's current state is saved before it is hidden, so a room that was inactive
            // stays inactive when global view ends.
            if (isGlobalViewEnabled)
            {
                isActiveBehindGlobalView = View.IsActivated;
                View.SetActiveState(false);
            }
            else
            {
                View.SetActiveState(isActiveBehindGlobalView);
            }
        }

        public void SetActiveState(bool active)
        {
            // The request is stored even during global view, so switching global view off restores
            // the latest request rather than the state saved on entry.
            isActiveBehindGlobalView = active;
            if (!GlobalViewData.IsGlobalViewEnabled)
            {
                View.SetActiveState(active);
            }
        }
    }
}
