/*
 * Wall painting mode. On start it binds to the club room and the gym view's wall builder. It
 * focuses the camera on the visible wall sector nearest the screen centre and fills the pool with
 * one draggable option per wall shop item. Dragging paints sectors under the pointer, and
 * releasing or tapping an owned item settles the change through CompletePaintingPart. That call
 * commits the builder's edits to the room, or reselects the last recorded sector and reverts.
 * Tapping the screen selects the nearest wall under the tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Inputs;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.Shared.Utils;
using GalraLio.Shared.Views.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	public class WallPaintingMode : GymPaintingMode
	{
		private IOuterWallsBuilder builder;
		/// <summary>
		/// Sector recorded at camera focus, tap or commit; RevertChanges reselects it before
		/// reverting.
		/// </summary>
		private WallSector lastSelectedSector;

		public WallPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel)
		{
		}

		public override GymCustomizationType Type => GymCustomizationType.WallPainting;
		public override bool IsCustomizingWalls => true;

		public override void Start()
		{
			base.Start();
			Room = RoomManager.Get<ClubRoom>();
			RoomView = RoomManager.GetView(RoomType.Gym);
			builder = RoomView.WallsBuilder;
			
			// Must run after builder is set, because PrepareInitialCameraFocus reads its sectors.
			CenterCameraIfNeeded();

			var items = ShoppingProvider.DefaultShop.GetItems<WallShopItem>();
			var options = new List<TypedDraggableOptions>();
			foreach (var shopItem in items)
			{
				// Locked items produce disabled options. Every option feeds the same handlers, so
				// all options share this mode's ItemHitSelectedTile state.
				var option = new TypedDraggableOptions<InteriorShopItem>
				{
					Thing = shopItem,
					Sprite = () => shopItem.GetSprite(),
					Enabled = !shopItem.GetLock().IsLocked,
					IsNew = shopItem.IsNew,
					OnItemSeen = () => ShoppingProvider.MarkNewItemsAsSeen(shopItem.Type, shopItem.Id)
				};
				option.Dragging += OnItemDragging;
				option.DragStarted += OnItemDragStarted;
				option.TouchUp += OnTouchUp;
				option.Tapped += OnItemTapped;
				
				options.Add(option);
			}
			ViewModel.UpdatePool(options);
		}

		private async void OnItemTapped(InteriorShopItem item)
		{
			// Taps on unowned items do nothing. Owned items paint the selected sector directly and
			// then go through the commit path.
			if(!item.AlreadyBought) return;
			builder.Paint(builder.SelectedSector, new Identifiable<Sprite>(item.Id, await item.GetSprite()), true, true);
			await CompletePaintingPart(item);
			ViewModel.SwitchToShopMode();
		}

		protected override void RevertChanges()
		{
			builder.Select(lastSelectedSector);
			builder.Revert();
		}

		protected override void CommitAndSave()
		{
			// Records the selection so that a later revert returns to it.
			lastSelectedSector = builder.SelectedSector;
			Room.CommitWallChanges(builder.Commit());
		}

		protected override CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor)
		{
			var atCenter = new CameraMovement {Zoom = 0.8f};
			// Needs at least one visible sector, because First throws on an empty sequence.
			var nearestSector = builder.Sectors
				.Where(sector => sector.IsCurrentlyVisible)
				.ToList()
				.OrderBy(sector => (sector.transform.position - centerPointOnFloor).sqrMagnitude).First();
			atCenter.Position = nearestSector.transform.position;
			builder.Select(nearestSector);
			lastSelectedSector = nearestSector;
			return atCenter;
		}

		private async void OnTouchUp(InteriorShopItem item)
		{
			// Commits or offers the purchase only if the drag reached the selected sector; the
			// flag is then cleared for the next drag.
			if (ItemHitSelectedTile) await CompletePaintingPart(item);
			ItemHitSelectedTile = false;
			ViewModel.SwitchToShopMode();
		}

		protected override void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem item, Vector3 screenPoint)
		{
			var walls = GetWallsUnderScrrenPoint(screenPoint);
			if(!walls.Any()) return;
			foreach (var wall in walls)
			{
				// Walls hit before the selected one in the same raycast stay unpainted; order
				// is nearest first along the ray.
				if(wall == builder.SelectedSector) ItemHitSelectedTile = true;
				// Once set, the flag stays set until OnTouchUp. In later drag frames every wall
				// under the pointer is painted, not only those beyond the selected one.
				if (ItemHitSelectedTile)
				{
					builder.Paint(wall, new Identifiable<Sprite>(item.Id, ViewModel.ActiveSprite), true, true);
					// Each painted wall becomes the selection, so each frame ends with the
					// farthest painted wall selected.
					builder.Select(wall);
				}
			}
		}

		public override void OnScreenTap(Gesture gesture)
		{
			// Takes the nearest wall along the tap ray; a tap on empty space leaves the selection
			// unchanged.
			var sector = GetWallsUnderScrrenPoint(gesture.position).FirstOrDefault();
			if (sector != null)
			{
				builder.Select(sector);
				lastSelectedSector = sector;
			}
		}

		private List<WallSector> GetWallsUnderScrrenPoint(Vector2 screenPoint)
		{
			// RaycastAll returns hits in no set order, so they are sorted by distance and hits
			// without a WallSector are dropped.
			return Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPoint)).OrderBy(hit => hit.distance).Select(hit => hit.transform.GetComponent<WallSector>())
				.Where(comp => comp != null).ToList();
		}

		public override void CleanUp()
		{
			base.CleanUp();
			// Clears the builder's selection after the base class resets the zoom limits.
			builder.Deselect();
		}
	}
}
