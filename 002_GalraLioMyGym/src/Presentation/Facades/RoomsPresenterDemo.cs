/*
 * Demo variant of the rooms presenter. It adds a gate on room transitions and a one-shot back
 * button handler that hides the HUD and dispatches RestoreMyGym. Transition checks are wired to
 * every room in Start and removed in OnDestroy.
 */
using UnityEngine;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Logic.Rooms.Facade;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Demo")]
	public class RoomsPresenterDemo : RoomsPresenterBase
	{
		[Inject]
		public BackButtonClicked BackButtonClicked
		{
			get;
			set;
		}

		[Inject]
		public RestoreMyGym RestoreMyGym
		{
			get;
			set;
		}

		#region RoomsPresenterBase overrides
		protected override void Start()
		{
			base.Start();
			foreach (var r in rooms.Values)
				r.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;

			// AddOnce removes the listener after its first dispatch, so the restore happens only
			// once per Start.
			BackButtonClicked.AddOnce(() =>
			{
				gui.hud.ShowAll(false);
				RestoreMyGym.Dispatch();
			});
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var r in rooms.Values)
                r.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
        }
        #endregion

        private bool OnTransitionToRoomCheckRequest(RoomType roomName)
		{
			// Rooms already expanded past level 0 always pass.
			if(this.logic.Get(roomName).ExpandLevel > 0)
				return true;

            IRoomView room;
			if (rooms.TryGetValue(roomName.ToString(), out room))
			{
				// Only the Gym is gated by player level. For example, with next expand level 3 and
				// player level 2 this returns false. A negative next level blocks the transition,
				// and other room types pass.
				if (room.RoomConductor.RoomSetupDataInfo.roomType == RoomType.Gym)
				{
					var nextExpandLevel = logic.Get(roomName).GetNextExpandLevel();
					if(nextExpandLevel < 0)
					{
						return false;
					}

					return playerProfileInteractionProvider.level >= nextExpandLevel;
				}
				else
				{
					return true;
				}
			}

			// Names not found in the rooms map block the transition.
			return false;
		}
	}
}
