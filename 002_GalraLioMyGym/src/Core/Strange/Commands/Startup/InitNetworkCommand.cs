/*
 * Connects to the server at startup and decides whether the game may go on. Execute retains the
 * command, signals the Connecting and Connected loading steps around BootAsync, and works out one
 * status from the response. A plain OK releases the command at once. Otherwise a modal window is
 * queued, and its button callbacks do the release, offline switch, store visit, support request or
 * quit.
 */
using System;
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using UnityEngine;

using Task = System.Threading.Tasks.Task;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitNetworkCommand : Command
	{
		[Inject]
		public IAnalytics Analytics { get; set; }
		
		[Inject]
		public NetworkSettings NetworkSettings { get; set; }
		
		[Inject]
		public IServerApi ServerApi { get; set; }

		[Inject]
		public PerformingLoadingStep PerformingLoadingStep { get; set; }

		[Inject]
		public IStoreOpener StoreOpener { get; set; }
		
		[Inject]
		public ContactSupportRequest ContactSupportRequest { get; set; }

		[Inject]
		public QuitFromApp QuitFromApp { get; set; }

		[Inject]
		public IModalConfirmWindow ModalConfirmWindow { get; set; }

		public override async void Execute()
		{
			Retain();
			PerformingLoadingStep.Dispatch(Strange.Signals.LoadingStep.Connecting);
			var response = await ServerApi.BootAsync(NetworkSettings.Data.startupLoginConnectionTimeout,
				NetworkSettings.Data.startupLoginTimeout);
			PerformingLoadingStep.Dispatch(Strange.Signals.LoadingStep.Connected);
			
			// A transport-level failure in GenericStatus takes precedence; only when it is OK does
			// the server-reported Status decide.
			var status = response.GenericStatus == GenericNetworkStatus.OK ? response.Status : response.GenericStatus;
			
			if (status.Equals(GenericNetworkStatus.OK))
				UnityEngine.Debug.Log($"Connection status: {status}");
			else
				UnityEngine.Debug.LogWarning($"Connection status: {status}");

			if (status == GenericNetworkStatus.OK && !response.IsNewestApi)
			{
				Release();
				return;
			}
			
			// A response with IsNewestApi set is handled as ObsoleteVersion, which is also why the
			// OK shortcut above requires it to be false.
			if (response.IsNewestApi)
			{
				status = GenericNetworkStatus.ObsoleteVersion;
			}

			var tryAgainMessage = Loc.Get("StartupSyncTryAgain");
			// Keys are built from the enum name, e.g. ConnectionFailed gives
			// "GenericNetworkStatusConnectionFailedHeader"; the try-again text is passed as a
			// format argument to the message.
			var header = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Header");
			var message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", tryAgainMessage);
			var secondButtonText = Loc.Get("idContinue");
			var closeButtonText = Loc.Get("idQuitGame");
			
			switch (status)
			{
				case GenericNetworkStatus.ServerMaintenance:
					// The server's maintenance text is passed as a further argument, with an empty
					// string in place of the try-again text. Continue goes offline and releases;
					// the close button quits without releasing.
					message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", "", response.Result.maintenanceMessage);
					ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, secondButtonText,
						() => QuitFromApp.Dispatch(false), closeButtonText, GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
					break;

				// Soft update: Update opens the store and quits, while the continue button reports
				// "Not Now" and releases the command so startup carries on.
				case GenericNetworkStatus.ObsoleteVersion:
					ModalConfirmWindow.QueueModalConfirmMessage(
						header, message, () =>
						{
							UserReactionHandler(status, "Update");
						}, Loc.Get("UpdateGameButton"), () =>
						{
							UserReactionHandler(status, "Not Now");
						}, Loc.Get("idContinue"), GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
					return;
				
				// Hard update: there is no way to continue, and "Cant" opens a support request
				// whose action quits the app.
				case GenericNetworkStatus.OutdatedVersion:
					ModalConfirmWindow.QueueModalConfirmMessage(
						header, message, () =>
						{
							UserReactionHandler(status, "Update");
						}, Loc.Get("UpdateGameButton"), () =>
						{
							UserReactionHandler(status, "Cant");
						}, Loc.Get("CantUpdateGameButton"), GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
					return;
				
				// Connection problems replace the try-again text with a network error text and
				// offer only going offline.
				case GenericNetworkStatus.NetworkUnavailable:
				case GenericNetworkStatus.ConnectionFailed:
				case GenericNetworkStatus.NotInitialized:
					message = Loc.Get($"{nameof(GenericNetworkStatus)}{status}Message", Loc.Get("StartupSyncNetworkError"));
					ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, secondButtonText, null,
						Loc.Get("idContinue"), GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.NetworkConnection);
					break;
				
				case GenericNetworkStatus.InvalidResponse:
				case GenericNetworkStatus.InvalidRequest:
					ModalConfirmWindow.QueueModalConfirmMessage(header, message, GoToOffline, secondButtonText, null,
						Loc.Get("idContinue"), GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
					break;
			}
		}

		/// <summary>
		/// Offline is set before Release, so it is already in place when startup continues.
		/// </summary>
		private void GoToOffline()
		{
			ServerApi.Offline = true;
			Release();
		}
		
		private void UserReactionHandler(GenericNetworkStatus status, string reaction)
		{
			// Analytics tags OutdatedVersion as a "Hard" update and every other status as "Soft",
			// along with the chosen reaction.
			Analytics?.GameEvent("Application Update", new GameEventParam("Type", GenericNetworkStatus.OutdatedVersion.Equals(status) ? "Hard" : "Soft"), 
				new GameEventParam("React", reaction));
			
			switch (reaction)
			{
				case "Not Now":
					Release();
					break;
				
				case "Update":
					StoreOpener?.OpenStore();
					QuitFromApp?.Dispatch(false);
					break;
				case "Cant":
				{
					var message = "Hello " + Application.companyName + "!\n\n";
					ContactSupportRequest.Dispatch(new GalraLio.MyGym.Core.Strange.Signals.SupportRequest()
					{
						Message = message,
						Topic = "Can't Update",
						Action = () => QuitFromApp?.Dispatch(false)
					});
					break;
				}
			}
		}
	}
}
