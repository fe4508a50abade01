/*
 * On each frame, searches the scene for a FriendView bound to a FriendViewModel whose player is
 * flagged IsLina. Once found, it writes that view's GameObject to Result and raises FinishEvent on
 * the owning FSM.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchLinaRectStep : TutorialStep
    {
        public FsmGameObject Result;
        public FsmEvent      FinishEvent;

        public override void OnUpdate()
        {
            base.OnUpdate();
            var linaRect = GetLinaRect();
            if (linaRect != null)
            {
                Result.Value = linaRect.gameObject;
                // Ends the state through an FSM event rather than Finish, so the next state is
                // whatever FinishEvent is wired to.
                Fsm.Event(FinishEvent);
            }
        }

        private RectTransform GetLinaRect()
        {
            // FindObjectsOfType is called on every update until the view appears.
            var views = Object.FindObjectsOfType<FriendView>();
            return views?.Where(view =>
            {
                // Views with no Template, or with a different view model type, fail the null check
                // and are skipped.
                var friend = view.GetComponent<UnityWeld.Binding.Template>()?.GetViewModel() as FriendViewModel;
                return friend != null && friend.Player.IsLina;
            }).FirstOrDefault()?.GetComponent<RectTransform>();
        }
    }
}
