/*
 * Connects the room views to the room logic for unlocking and expanding rooms, and turns their
 * requests into HUD changes, windows and logic calls. Subscribe attaches logic events, and Start
 * attaches five request events on every room view. Unsubscribe and OnDestroy detach the same
 * handlers. An expansion runs through these steps: a prepare request records
 * currentExpandPrepareRoom, a start request ends that prepare state and checks the cost, and a buy
 * window then leads to BuyExpand, OnExpandConfirmed and the logic's TryExpandRequest. An unlock
 * request shows one of three things: a locked-view message, an unavailable notice, or an unlock
 * window whose button runs OnGymUnlockPressed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.Presentation.Helpers;
using Random = System.Random;
using UnityEngine.EventSystems;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using Transform = UnityEngine.Transform;
using UnityEngine;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Game"), DisallowMultipleComponent()]
    public class RoomsPresenterGame : RoomsPresenterBase
    {
		public LayerMask expandPreparationRaycastMask;

		[Inject]
		public BackButtonClicked BackButtonClicked { get; set; }
		/// <summary>
		/// Dispatched to close the current window after a pending timer is skipped or a room
		/// unlocks at once.
		/// </summary>
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }
		/// <summary>
		/// Checked so that room transitions and unlock requests are refused while any tutorial is
		/// running.
		/// </summary>
		[Inject]
		public LogicTutorial LogicTutorial { get; set; }

		/// <summary>
		/// Base handlers are attached first, then the two expansion and unlock handlers;
		/// Unsubscribe must get the same logic object to detach them.
		/// </summary>
		public override void Subscribe(IRoomManager logic)
		{
			base.Subscribe(logic);

			logic.onRoomsExpandAvailabilityUpdatedEvent += OnRoomsExpandAvailabilityUpdatedEvent;
			logic.OnRoomUnlockComplete += OnRoomUnlockCompleteEvent;
		}

		public override void Unsubscribe(IRoomManager logic)
		{
			base.Unsubscribe(logic);

			logic.onRoomsExpandAvailabilityUpdatedEvent -= OnRoomsExpandAvailabilityUpdatedEvent;
			logic.OnRoomUnlockComplete -= OnRoomUnlockCompleteEvent;
		}

		/// <summary>
		/// Handlers are attached before Init, so a request a view raises during Init already has a
		/// listener.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			foreach (IRoomView r in rooms.Values)
            {
				r.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
				r.roomUnlockRequest += OnRoomUnlockRequest;
				r.startExpandRequest += OnStartExpandRequest;
				r.prepareToExpandRequest += OnPrepareToExpandRequest;
				r.onCannotExpand += OnCannotExpand;
				r.Init(this);
			}
		}

		/// <summary>
		/// Detaches the same five view handlers that Start attached; Init has no counterpart here.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			foreach (IRoomView r in rooms.Values)
            {
				r.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
				r.roomUnlockRequest -= OnRoomUnlockRequest;
				r.startExpandRequest -= OnStartExpandRequest;
				r.prepareToExpandRequest -= OnPrepareToExpandRequest;
				r.onCannotExpand -= OnCannotExpand;
			}
		}

		/// <summary>
		/// Unlock window for a room with a running timer; its unlock button goes to
		/// OnGymUnlockPressed.
		/// </summary>
		public override void ShowGymUnlockMessage(string title, string message, RoomType roomName, ISkippable skippable)
		{
			var data = new GymUnlockViewData(roomName, title, message, skippable);

			WindowWithOptionsRequest.Dispatch(new Unlock(), new UnlockWindowOptions()
			{
				GymUnlockViewData = data,
				OnUnlockPressed = OnGymUnlockPressed
			});
		}

		/// <summary>
		/// Unlock window that shows a price; the profile provider is passed along with the cost.
		/// </summary>
		public override void ShowGymUnlockMessage(string title, string message, RoomType roomName, Cost cost)
		{
			var data = new GymUnlockViewData(roomName, title, message, cost, playerProfileInteractionProvider);
            
			WindowWithOptionsRequest.Dispatch(new Unlock(), new UnlockWindowOptions()
			{
				GymUnlockViewData = data,
				OnUnlockPressed = OnGymUnlockPressed
			});
		}

		#region rooms state

		/// <summary>
		/// Any expansion in preparation is cancelled before the base handling. For a known room the
		/// HUD is cleared, and the default window is shown unless a BuyWithResources window is
		/// open, so an open purchase dialog stays up.
		/// </summary>
		protected override void OnRoomDeactivatedEvent(RoomType roomName)
		{
			CancelExpandPrepare();

			base.OnRoomDeactivatedEvent(roomName);

			IRoomView deactivated;
			if (rooms.TryGetValue(roomName.ToString(), out deactivated))
			{
				gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.None);

				if (gui.windows.GetCurrentType().IsNot<BuyWithResources>())
				{
					gui.windows.OnShowDefault();
				}
			}
		}

		/// <summary>
		/// Maps the room type to a HUD mode: Gym maps to Club. Any other type leaves the HUD
		/// unchanged.
		/// </summary>
		protected override void OnRoomActivatedEvent(RoomType roomName)
		{
			CancelExpandPrepare();

			base.OnRoomActivatedEvent(roomName);

			IRoomView activated;
			if (rooms.TryGetValue(roomName.ToString(), out activated))
			{
				var type = activated.RoomConductor.RoomSetupDataInfo.roomType;

				if (type == RoomType.SportClub)
				{
					gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.SportClub);
				}
				else if (type == RoomType.Gym)
				{
					gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Club);
				}
				else if (type == RoomType.JuiceBar)
				{
					gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.JuiceBar);
				}
				else if (type == RoomType.JuiceCafe)
				{
					gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.JuiceCafe);
				}
			}
		}

		#endregion rooms state

		#region expanding

		/// <summary>
		/// Recomputes each view's expand state. A running timer gives Pending, and at TimeLeft 0 or
		/// less it gives Complete. With no timer, a level-0 room whose next level is 5 becomes
		/// Available once the player reaches level 5. A next level of 0 or less keeps it None. An
		/// expanded room is Available whenever it has an expand cost.
		/// </summary>
		void OnRoomsExpandAvailabilityUpdatedEvent()
		{
			foreach (KeyValuePair<string, IRoomView> pair in rooms)
			{
				var logRoom = logic.Get(pair.Value.RoomConductor.RoomSetupDataInfo.roomType);
				ExpandAvailabilityState expState = ExpandAvailabilityState.None;
				var skippable = logRoom.Skippable;
				if (skippable != null)
				{
					if (skippable.TimeLeft <= 0f)
					{
						expState = ExpandAvailabilityState.ExpandComplete;
					}
					else
					{
						expState = ExpandAvailabilityState.ExpandPending;
					}
				}
				else
				{
					if (logRoom.ExpandLevel == 0)
					{
						int nextExpLvl = logRoom.GetNextExpandLevel();
						if ( nextExpLvl > 0 && playerProfileInteractionProvider.level >= nextExpLvl)
						{
							expState = ExpandAvailabilityState.ExpandAvailable;
						}
					}
					else if (logRoom.GetExpandCost() != null)
					{
						expState = ExpandAvailabilityState.ExpandAvailable;
					}
				}
				pair.Value.SetExpandAvailableState(expState, skippable);
			}
		}

		/// <summary>
		/// A room that is not active but is an activation candidate is activated instead of playing
		/// its unlock transition.
		/// </summary>
		void OnRoomUnlockCompleteEvent(RoomType roomName)
		{
			if ( _activeRoomName != roomName.ToString() && activeRoomCandidates.Contains(roomName))
			{
				logic.ActivateRoom(roomName);
				return;
			}

			IRoomView roomView;
			if (rooms.TryGetValue(roomName.ToString(), out roomView))
			{
				roomView.TransitionToUnlockedRoom();
			}
		}

		/// <summary>
		/// Restores the HUD and overhead UI and leaves edit mode. The raycaster mask is restored
		/// only if one was saved, then cleared, so a second call changes nothing.
		/// </summary>
		void EndExpandPrepareState()
		{
			gui.hud.ShowAll(true);
			gui.windows.states.inEditMode = false;
			OverheadUIManager.instance.SetDefaultDisplayMode(true);

			// restore the original room object raycast mask
			if (originalRaycasterMask.HasValue)
			{
				var objectRaycaster = Camera.main.gameObject.GetComponent<PhysicsRaycaster>();
				if (objectRaycaster != null)
				{
					objectRaycaster.eventMask = originalRaycasterMask.Value;
				}
				originalRaycasterMask = null;
			}
		}

		/// <summary>
		/// Only BlockGrid rooms get a confirm window, and only when the size at the current
		/// ExpandLevel is above zero. Buying calls BuyExpand, and closing the window by hand ends
		/// the view's expansion.
		/// </summary>
		private void ShowExpandConfirm(RoomType type, Cost cost, int blockIndex)
		{
			IRoomView roomView;

			var name = type.ToString();
			if (rooms.TryGetValue(name, out roomView))
			{
				if (roomView.RoomConductor.RoomSetupDataInfo.roomExpandMode == RoomExpandMode.BlockGrid)
				{
					var logicRoom = logic.Get(type);
					int nextSize = logicRoom.GetSizeInCellsAtExpandLevel(logicRoom.ExpandLevel);
					if (nextSize > 0)
					{
						var window = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, cost, () => { BuyExpand(roomView, type, blockIndex); });
						if (window != null)
						{
							window.header = Loc.Get("expandHeader");
							window.OnClosedByUserClick_Callback = roomView.ExpandEnded;

							// Fills the header with the new size in cells, the style points at the
							// next level and the localized labels.
							var uip = window.IsolateHeader("expandGym");
							int nextSp = logic.RoomCapacity.GetStylePointsNextExpandLevel(type);
							uip.SetText("newSize", nextSize.ToString());
							uip.SetText("newStyle", nextSp.ToString());
							uip.SetText("expandNewGymSize", Loc.Get("expandNewGymSize"));
							uip.SetText("expandStyleReward", Loc.Get("expandStyleReward"));
							window.actionButtonPrefixText = Loc.Get("idExpand");
						}
					}
				}
			}
		}

		/// <summary>
		/// On success the buy window is hidden; on failure the view's expansion is ended so it does
		/// not stay in its expanding state.
		/// </summary>
		private void BuyExpand(IRoomView room, RoomType roomName, int blockIndex)
		{
			if (OnExpandConfirmed(roomName, blockIndex))
			{
				gui.buyWithResources.Hide();
			}
			else
			{
				room.ExpandEnded();
			}
		}

		/// <summary>
		/// Does nothing in edit mode. A MaxExpandLevelReached reason whose next level is 0 or less
		/// becomes AtMaxExpandLevel, and that non-positive value is still passed as the required
		/// level.
		/// </summary>
		void OnCannotExpand(RoomType roomName, CannotExpandReason reason, Action onConfirm = null)
		{
			if (equipmentInteractionProvider.isInEditMode)
			{
				return;
			}

			int requiredLevel = 0;

			if (reason == CannotExpandReason.MaxExpandLevelReached)
			{
				requiredLevel = logic.Get(roomName).GetNextExpandLevel();
				if (requiredLevel <= 0)
				{
					reason = CannotExpandReason.AtMaxExpandLevel;
				}
			}

			gui.confirmWnd.OnCannotExpandConfirm(reason, requiredLevel);
			gui.confirmWnd.OnConfirm = onConfirm;
		}

		/// <summary>
		/// The field is cleared before EndExpandPrepareState and ExpandEnded run, so a cancel
		/// raised again during those calls finds nothing left to cancel.
		/// </summary>
		void CancelExpandPrepare()
		{
			if (currentExpandPrepareRoom != null)
            {
                var tmpRoom = currentExpandPrepareRoom;
                currentExpandPrepareRoom = null;
                EndExpandPrepareState();
                tmpRoom.ExpandEnded();
            }
		}

		/// <summary>
		/// View currently preparing to expand; null when none.
		/// </summary>
		protected IRoomView currentExpandPrepareRoom;
		/// <summary>
		/// Raycaster mask to restore when the prepare state ends; null means nothing to restore.
		/// </summary>
		protected LayerMask? originalRaycasterMask;

		#region views prepare/expand complete

		/// <summary>
		/// Accepts the prepare step only outside edit mode and for a known room, and deselects any
		/// selected character. If refused, it returns false and leaves the current room unchanged.
		/// </summary>
		bool OnPrepareToExpandRequest(RoomType roomName)
		{
			IRoomView roomView;
			if (equipmentInteractionProvider.isInEditMode == false && rooms.TryGetValue(roomName.ToString(), out roomView))
			{
				currentExpandPrepareRoom = roomView;

				if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
				{
					characterInteractionProvider.DeselectCharacter(characterInteractionProvider.selectedCharacterId);
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// The prepare state is ended first, even when the expansion is then refused.
		/// </summary>
		void OnStartExpandRequest(RoomType type, int blockIndex)
		{
			currentExpandPrepareRoom = null;
			EndExpandPrepareState();

			var typeName = type.ToString();
			IRoomView roomView;
			if (equipmentInteractionProvider.isInEditMode == false && rooms.TryGetValue(typeName, out roomView))
			{
				var log = logic.Get(type);
				var cost = log.GetExpandCost();
				// A room with no cost is refused. A positive next level reports
				// MaxExpandLevelReached, which shows the required level, and otherwise
				// ExpandNotAvailable is reported. If CheckForExpandStart fails, nothing is shown.
				if (cost != null)
				{
					if (roomView.CheckForExpandStart(blockIndex))
					{
						ShowExpandConfirm(type, cost, blockIndex);
					}
				}
				else
				{
					int nextLvl = log.GetNextExpandLevel();
					OnCannotExpand(type, nextLvl > 0 ? CannotExpandReason.MaxExpandLevelReached : CannotExpandReason.ExpandNotAvailable);
				}
			}
		}

		/// <summary>
		/// A successful expand switches the HUD to Club and updates style. A refused request ends
		/// the view's expansion, and an unknown room just returns false.
		/// </summary>
		bool OnExpandConfirmed(RoomType roomName, int blockIndex)
		{
			IRoomView roomView;
			if (rooms.TryGetValue(roomName.ToString(), out roomView))
			{
				if (logic.Get(roomName).TryExpandRequest(blockIndex))
				{
					gui.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Club);
					
					UpdateStyle();
					return true;
				}
				
				roomView.ExpandEnded();
			}
			return false;
		}

		#endregion views prepare/expand complete

		/// <summary>
		/// Rooms already expanded can always be entered. For a level-0 room, a negative next level
		/// refuses entry. A player at the required level whose timer has finished starts an
		/// unawaited skip and is let in.
		/// </summary>
		bool OnTransitionToRoomCheckRequest(RoomType roomName)
		{
			// deny user interaction if tutorial runnung
			if (LogicTutorial.IsAnyTutorialRunning)
				return false;

			var gym = logic.Get(roomName);
			if (gym.ExpandLevel > 0)
			{
				return true;
			}

			IRoomView roomView;
			if (rooms.TryGetValue(roomName.ToString(), out roomView))
			{
				int nextLvlUnlock = gym.GetNextExpandLevel();
				if (nextLvlUnlock < 0)
				{
					return false;
				}

				if (playerProfileInteractionProvider.level >= nextLvlUnlock)
				{
					var skippable = gym.Skippable;
					if (skippable != null)
					{
						if (skippable.TimeLeft <= 0)
						{
							// noinspection CSharpWarnings::CS4014
							skippable.TrySkipAsync();
							return true;
						}
					}
				}
				else
				{
					if (!equipmentInteractionProvider.isInEditMode)
					{
						if (playerProfileInteractionProvider.level >= nextLvlUnlock)
						{
							roomView.ShowLockedView(Loc.Get($"unlock{roomName}AvailableMessage"));
						}
						else
						{
							if (!LogicTutorial.IsAnyTutorialRunning)
							{
								roomView.ShowLockedView(Loc.Get($"unlock{roomName}Message", nextLvlUnlock));
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A negative desired stage means the next one: at ExpandLevel 2 it becomes 3.
		/// </summary>
		void OnRoomUnlockRequest(RoomType type, int desiredExpandStage)
		{
			var roomName = type.ToString();

			// deny user interaction if tutorial runnung
			if (LogicTutorial.IsAnyTutorialRunning)
				return;

			IRoomView roomView;
			if (!rooms.TryGetValue(roomName, out roomView))
			{
				Debug.LogError($"Room doesn't exist: {type}. WHAT?");
				return;
			}

			var roomExpandMode = roomView.RoomConductor.RoomSetupDataInfo.roomExpandMode;
			
			var room = logic.Get(type);
			int currentLvl = room.ExpandLevel;
			if (desiredExpandStage < 0)
			{
				desiredExpandStage = currentLvl + 1;
			}

			// A negative next unlock level shows the unavailable notice with the unlock level of
			// the desired stage.
			int nextLvlUnlock = room.GetNextExpandLevel();
			if (nextLvlUnlock < 0)
			{
				gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}InavailableMessage", room.GetExpandUnlockLevel(desiredExpandStage)));
				return;
			}

			// The unlock window is offered only when the player meets the next level and the
			// desired stage is at most one above the current level. With no cost nothing is shown.
			if (playerProfileInteractionProvider.level >= nextLvlUnlock 
				&& (desiredExpandStage <= (currentLvl + 1)))
			{
				var cost = room.GetExpandCost();
				if (cost == null)
					return;

				var skippable = room.Skippable;
				// A finished timer is skipped without awaiting and the window is hidden. A running
				// timer shows the waiting text, and with no timer the price window is shown. In
				// edit mode none of these windows appear.
				if (skippable != null)
				{
					if (skippable.TimeLeft <= 0)
					{
						// noinspection CSharpWarnings::CS4014
						skippable.TrySkipAsync();
						WindowHideRequest.Dispatch();
						return;
					}
					if (!equipmentInteractionProvider.isInEditMode)
					{
						if (currentLvl == 0)
						{
							ShowGymUnlockMessage(Loc.Get("unlock" + roomName + "Header"), Loc.Get("unlock" + roomName + "Waiting"), type, skippable);
						}
						else
						{
							ShowGymUnlockMessage(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}WaitMessage"), type, skippable);
						}
						return;
					}
				}
				else
				{
					if (!equipmentInteractionProvider.isInEditMode)
					{
						if (currentLvl == 0)
						{
							ShowGymUnlockMessage(Loc.Get("unlock" + roomName + "Header"), Loc.Get("unlock" + roomName + "AvailableMessage"), type, cost);
						}
						else
						{
							ShowGymUnlockMessage(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), Loc.Get($"unlock{roomName}Room{desiredExpandStage}Message"), type, cost);
						}
						return;
					}
				}
			}
			else
			{
				if (equipmentInteractionProvider.isInEditMode)
					return;

				
				
				// A level-0 room shows its locked view. An expanded room shows a notice carrying
				// the unlock level of the desired stage, with different text when that level is 0
				// or less.
				if (currentLvl == 0)
				{
					if (playerProfileInteractionProvider.level >= nextLvlUnlock)
					{
						roomView.ShowLockedView(Loc.Get($"unlock{roomName}AvailableMessage"));
					}
					else
					{
						{
							if (!LogicTutorial.IsAnyTutorialRunning)
							{
								roomView.ShowLockedView(Loc.Get($"unlock{roomName}Message", nextLvlUnlock));
							}
						}
					}
				}
				else
				{
					int unlockLvl = room.GetExpandUnlockLevel(desiredExpandStage);
					string message = unlockLvl > 0 ? Loc.Get($"unlock{roomName}RoomInavailableMessage") : Loc.Get($"unlockSportClubRoom4InavailableMessage");
					gui.confirmWnd.OnCustom(Loc.Get($"unlock{roomName}Room{desiredExpandStage}Header"), message, null, false, null, unlockLvl);
				}
			}
		}

		/// <summary>
		/// With a timer, it awaits the skip, and only a Skipped result hides the window and returns
		/// true. Without one, TryUnlockRequest runs.
		/// </summary>
		async Task<bool> OnGymUnlockPressed(RoomType type)
		{
			var roomName = type.ToString();

			IRoomView roomView;
			if (rooms.TryGetValue(roomName, out roomView))
			{
				//unlock
				var room = logic.Get(type);
				var currentLevel = room.ExpandLevel;
				var skippable = room.Skippable;
				if (skippable != null)
				{
					if (await skippable.TrySkipAsync() == SkipResult.Skipped)
					{
						WindowHideRequest.Dispatch();
						return true;
					}
				}
				else
				{
					if (room.TryUnlockRequest())
					{
						// If the unlock started a timer, the window is shown again in its waiting
						// form, using the next stage's texts for expanded rooms, and false is
						// returned. With no timer the room unlocked at once, so the window is
						// hidden and the view transitions.
						skippable = room.Skippable;
						if (skippable != null)
						{
							if (currentLevel == 0)
							{
								ShowGymUnlockMessage(Loc.Get("unlock" + roomName + "Header"), Loc.Get("unlock" + roomName + "Waiting"), type, skippable);
							}
							else
							{
								ShowGymUnlockMessage(Loc.Get($"unlock{roomName}Room{currentLevel + 1}Header"), Loc.Get($"unlock{roomName}Room{currentLevel + 1}Message"), type, skippable);
							}
						}
						else
						{
							WindowHideRequest.Dispatch();
							roomView.TransitionToUnlockedRoom();
							return true;
						}
					}
				}
			}

			return false;
		}
		#endregion expanding
	}
}
