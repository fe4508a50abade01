/*
 * Shared base for painting modes. It forwards item drags to the view model, raycasts screen points
 * onto a horizontal plane at y = 0, and focuses and zoom-limits the camera. A paint action is
 * committed if the item is already owned, or after a buy prompt and a successful purchase;
 * otherwise it is reverted. Subclasses supply the revert, commit, initial camera focus and
 * per-drag painting.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Inputs;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.Shared.Views.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	public abstract class GymPaintingMode : GymCustomizationMode
    {
        [Inject] public IModalDialog ModalDialog { get; set; }
        [Inject] public ICashier Cashier { get; set; }

        /// <summary>
        /// Upward-facing plane through the origin, used as the floor for GetWorldPointOnFloorUnder.
        /// </summary>
        private readonly Plane _plane = new Plane(Vector3.up, Vector3.zero);
		/// <summary>
		/// Set by subclasses during a drag once it reaches the selected target; read and cleared
		/// when the drag is released.
		/// </summary>
		protected bool ItemHitSelectedTile;
		protected abstract void RevertChanges();
		protected abstract void CommitAndSave();
		protected abstract CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor);
		protected abstract void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem, Vector3 screenPoint);
        
		protected GymPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel)
        {
        }

		protected async Task CompletePaintingPart(InteriorShopItem item)
		{
			// Owned items commit at once. Otherwise both the dialog and the purchase must succeed
			// before committing, and declining or a failed purchase reverts.
			if(item.AlreadyBought)
				 CommitAndSave();
			else
			{
				// Hides the shop and brush panels while the buy dialog is open.
				ViewModel.HideAll();
				var needBuy = await ModalDialog.ProposeToBuyItem(item);
				if (needBuy) needBuy = await Cashier.TryToBuy(item, true);
				if (needBuy)
					CommitAndSave();
				else
					RevertChanges();
			}
		}

		private float zoomLimit => 0.55f;

		protected async void OnItemDragStarted(InteriorShopItem item)
		{
			ViewModel.SwitchToPaintMode();
			// The sprite arrives asynchronously, after the switch to paint mode.
			ViewModel.ActiveSprite = await item.GetSprite();
		}

		protected void OnItemDragging(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem, Vector3 point)
		{
			ProcessItemDrag(uiDragGoal, interiorShopItem, WorldToScreenPoint(point));
			// The hint follows the world point, while subclasses receive the point in UI-camera
			// screen space.
			ViewModel.HintPosition = point;
		}

		protected Vector3 WorldToScreenPoint(Vector3 point)
		{
			// Uses the UI camera, whereas the floor and wall raycasts use Camera.main.
			return CameraController.instance.UiCamera.WorldToScreenPoint(point);
		}

		protected void CenterCameraIfNeeded()
		{
			var cameraController = CameraController.instance;
			// Screen centre; a 1920x1080 screen gives (960, 540).
			var centerScreenPoint = new Vector2(Screen.width, Screen.height) / 2f;
			var centerPointOnFloor = GetWorldPointOnFloorUnder(centerScreenPoint);
			cameraController.Animate(PrepareInitialCameraFocus(centerPointOnFloor));
			cameraController.LimitCameraZoom(zoomLimit, 1f);
		}

		protected Vector3 GetWorldPointOnFloorUnder(Vector2 screenPoint)
		{
			var centerRay = Camera.main.ScreenPointToRay(screenPoint);
			if (_plane.Raycast(centerRay, out var distance)) return centerRay.GetPoint(distance);
			// A ray parallel to the plane, or one that meets it only behind the camera, returns
			// negative infinity.
			return Vector3.negativeInfinity;
		}

		public override void CleanUp()
		{
			// Removes the zoom limit set in CenterCameraIfNeeded.
			CameraController.instance.ResetZoomLimits();
		}
	}
}
