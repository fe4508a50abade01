/*
 * Starts the online session and social networks. Demo mode only initializes messaging. In main
 * mode the command is retained and retries login every 5 seconds while the app plays and the
 * started game stays in main mode. On success it initializes messaging, the social networks and
 * friends, runs the automatic social logins and leaves the loop.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Utils;
using GalraLio.Utils;
using UnityEngine;

using GalraLio.MyGym.Core.Legal;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
	public class TryToStartNetworkSessionCommand : Command
	{
		[Inject] public Session Session { get; set; }
		[Inject] public Messaging Messaging { get; set; }
		[Inject] public Game Game { get; set; }
		[Inject] public ISocialManager SocialManager { get; set; }
		[Inject] public IFriendsManager FriendsManager { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IUserLegal UserLegal { get; set; }

		private bool networkStartedWithDelay;

		public override async void Execute()
		{
			if (Game.IsInDemoMode)
			{
				Messaging.Init();
			}
			else
			{
				Retain();
				// Retries stop once the mode changes, the game is no longer started or the app
				// stops playing.
				while (Application.isPlaying && Game.IsInMainMode && Game.HasStarted) {
					Task<LoginStatus> task = Session.TryStartSession();
					await task;
					if (task.Result == LoginStatus.OK) {
						Messaging.Init();
						await InitializeSocialNetworks();
						using(new AutoStopWatch("Auto login to socials")) {
							await AutoLoginToSocialNetworks();
						}
						if (retain) Release();
						break;
					}
					// The first failed attempt releases the command, so the sequence goes on while
					// the retries run; it is released once, whichever attempt comes first.
					if (retain) Release();
					await Task.Delay(5000);
				}
			}
		}

		private async Task InitializeSocialNetworks() {
			// Skipped when the social manager is already initialized, so friends are initialized
			// only together with it.
			if (SocialManager.IsInitialized) { return; }
			await SocialManager.InitializeAsync();
			FriendsManager.Initialize();
		}

		private async Task AutoLoginToSocialNetworks() {
			// Without consent to process personal data, no network is logged into.
			if (!UserLegal.HasGivenConsentToProcessPersonalData) { return; }

			var socialToLogin = SocialManager.GetAll(network => network.AutoLogin, false);

			foreach (var network in socialToLogin) {
				var task = network.LoginAndSync(UserLegal);
				// Networks flagged as asynchronous are started but not awaited, so the next
				// networks begin logging in without waiting for them.
				if (!network.LoginAsynchronously) {
					Debug.Log("Synchronous login");
					await task;
				}
			}

			// Every network, not only the auto-login ones, is then checked and logged in again if
			// it needs a relogin for this profile.
			foreach (var network in SocialManager.GetAll()) {
				if (await network.NeedRelogin(PlayerProfile)) {
					await network.LoginAndSync(UserLegal);
				}
			}
		}
	}
}
