/*
 * Configures an equipment placement icon from a mode plus rotate and confirm flags. Each mode
 * picks which buttons sit in the left and right slots and which of them are active, and after the
 * switch rotate visibility is set from allowRotate.
 */
using GalraLio.MyGym.View.UI.OverheadUI.Components;

namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
	public struct OverheadUIDataEquipmentPlacement
	{
		public enum Mode
		{
			InitialPlacement,
			MovementSellAllowed,
			MovementStoreAllowed,
			MovementNoSellOrStore,
			ConfirmCancelOnly,
		}

		public Mode mode;
		public bool allowRotate;
		public bool allowConfirm;

		/// <summary>
		/// allowConfirm defaults to true, so callers only need to pass it to disable confirming.
		/// </summary>
		public OverheadUIDataEquipmentPlacement(Mode mode, bool allowRotate, bool allowConfirm = true)
		{
			this.mode = mode;
			this.allowRotate = allowRotate;
			this.allowConfirm = allowConfirm;
		}

		public void ApplyData(EquipmentPlacementIcon icon)
		{
			switch (mode)
			{
				case Mode.InitialPlacement:
					icon.UseLeftCancelButton();
					icon.UseRightConfirmButton();
					icon.cancelActive = true;
					icon.confirmActive = allowConfirm;
					icon.rotateEnabled = true;
					break;

				case Mode.MovementNoSellOrStore:
					icon.UseLeftSellButton();
					// Without confirm, the right slot shows cancel instead.
					if (allowConfirm)
					{
						icon.UseRightConfirmButton();
					}
					else
					{
						icon.UseRightCancelButton();
					}

					icon.sellActive = false;
					icon.rotateEnabled = true;
					break;

				case Mode.MovementSellAllowed:
					icon.UseLeftSellButton();
					if (allowConfirm)
					{
						icon.UseRightConfirmButton();
					}
					else
					{
						icon.UseRightCancelButton();
					}

					icon.sellActive = true;
					icon.rotateEnabled = true;
					break;

				// This mode sets no left button, so the left slot keeps whatever an earlier call
				// chose.
				case Mode.MovementStoreAllowed:
					if (allowConfirm)
					{
						icon.UseRightConfirmButton();
					}
					else
					{
						icon.UseRightCancelButton();
					}
					
					icon.sellActive = true;
					icon.rotateEnabled = true;
					break;

				case Mode.ConfirmCancelOnly:
					icon.UseLeftCancelButton();
					icon.UseRightConfirmButton();
					icon.cancelActive = true;
					icon.confirmActive = true;
					// Only this mode and InitialPlacement set rotateEnabled differently; here
					// rotating is disabled, while rotateActive below still follows allowRotate.
					icon.rotateEnabled = false;
					break;
			}

			// Runs for every mode, so a value not listed in the switch changes only this flag.
			icon.rotateActive = allowRotate;
		}
	}
}
