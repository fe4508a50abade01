/*
 * Handles the cancel signal for the whole UI: it subscribes in Start, unsubscribes on destroy, and
 * finds the window manager once through the scene's GUIRoot.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using Window = GalraLio.MyGym.View.UI.Windows.General.Window;

namespace GalraLio.MyGym.View.UI.Utils {
	public class CancelButtonHandler : strange.extensions.mediation.impl.View
	{
		#region Injections
		[Inject]
		public CancelButtonPressed CancelButtonPressed { get; set; }
		[Inject]
		public RestoreMyGym RestoreMyGym { get; set; }
		[Inject]
		public Game Game { get; set; }
		[Inject]
		public QuitFromApp QuitFromApp { get; set; }
		[Inject]
		public IModalConfirmWindow ModalConfirmWindow { get; set; }
		[Inject]
		public LogicTutorial LogicTutorial { get; set; }
		#endregion

		private WindowManager windowManager;

		protected override void Start()
		{
			base.Start();

			CancelButtonPressed.AddListener(OnCancelButtonPressed);

			GUIRoot root = FindObjectOfType<GUIRoot>();
			windowManager = root.windows;
		}

		[UsedImplicitly]
		protected override void OnDestroy()
		{
			base.OnDestroy();

			CancelButtonPressed?.RemoveListener(OnCancelButtonPressed);
		}

		/// <summary>
		/// The checks run in order. Nothing happens before the game starts or while a tutorial
		/// runs. An open window gets its cancel handler, or a background click if it is not a
		/// general Window. With no window, main mode asks to quit unless a confirm dialog is queued
		/// or showing, and any other mode dispatches RestoreMyGym.
		/// </summary>
		private void OnCancelButtonPressed()
		{
			if (!Game.HasStarted)
				return;

			if(LogicTutorial.IsAnyTutorialRunning)
			{
				GalraLio.Debug.LogWarning("Trying to close window or Exit form App via 'Cancel' button in Tutorial, this is not allowed now!");
				return;
			}

			UIBaseView window = windowManager.CurrentWindow;
			if (window != null)
			{
				Window generalWindow = window as Window;
				if(generalWindow != null)
					generalWindow.OnCancelPressed();
				else
					window.OnBackgroundClick();
			}
			else
			{
				if (Game.IsInMainMode)
				{
					// Choosing yes quits through QuitFromApp with false; choosing no does nothing.
					if (ModalConfirmWindow.isQueueEmpty && !ModalConfirmWindow.isShown)
						ModalConfirmWindow.QueueModalConfirmMessage(
							Loc.Get("QuitGameHeader"),
							Loc.Get("QuitGameMessage"),
							() => QuitFromApp.Dispatch(false),
							Loc.Get("idYes"),
							() => { },
							Loc.Get("idNo"));
				}
				else
					RestoreMyGym.Dispatch();
			}
		}
	}
}
