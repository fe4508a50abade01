/*
 * Base class for every social network: it holds the network's state and injected services, and
 * runs the shared login-and-sync flow on top of the login and user-data calls that subclasses
 * provide. LoginAndSync moves the network from Syncing to LoggedOut, LoggedIn or
 * LoggedInAndSynced, depending on how far it gets. The steps are consent, login, user data, server
 * link status, and conflict solving when the account is linked to another profile. On full success
 * it starts a friends upload and announces the new state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
	using Debug = UnityEngine.Debug;

	public abstract class SocialNetwork
	{
		public abstract SocialNetworkType Type { get; }
		
		/// <summary>
		/// Set to LoggedOut by a successful InitializeAsync, and changed afterwards by LoginAndSync
		/// or by subclasses.
		/// </summary>
		public SocialNetworkState State { get; protected set; }
		public virtual bool SupportsFriends => false;
		public virtual bool SupportsAchievements => false;
		public virtual bool SupportsScores => false;
		public virtual bool LoginAsynchronously => false;
		public virtual bool AutoLogin => false;
		
		[Inject]
		public IServerApi ServerApi { get; set; }
		
		[Inject]
		public LocallySavedData LocallySavedData { get; set; }
		
		[Inject]
		public ISocialConflictSolver SocialConflictSolver { get; set; }
		
		[Inject]
		public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }
		
		[Inject]
		public FriendsExpired FriendsExpired { get; set; }

		/// <summary>
		/// State is left unchanged when initialization fails.
		/// </summary>
		public async Task<bool> InitializeAsync()
		{
			bool result = await InitializeInternalAsync();
			if (result)
			{
				State = SocialNetworkState.LoggedOut;
			}

			return result;
		}

		protected virtual Task<bool> InitializeInternalAsync()
		{
			return Task.FromResult(true);
		}
		
		protected abstract Task<bool> TryLoginAsync();

		public virtual Task<bool> NeedRelogin(Logic.PlayerProfile.IPlayerProfileManager profile)
		{
			return Task.FromResult(false);
		}

		public abstract Task<UserData> GetUserDataAsync();

		public virtual Task<UserData[]> GetFriends()
		{
			// The default throws, so callers check SupportsFriends first, as TrySyncFriends does.
			throw new Exception($"Social Network {Type} does not support Friends");
		}

		public virtual void ReportScore(long score, string leaderboardId)
		{
			throw new Exception($"Social Network {Type} does not support Achievements");
		}
		
		public virtual void ReportAchievement(string achievementId, float progressPercents)
		{
			throw new Exception($"Social Network {Type} does not support Achievements");
		}

		public async Task LoginAndSync(IUserLegal userLegal)
		{
			Debug.Log($"Trying to login to {Type}");
			// Without consent nothing changes, not even State; this check runs before the Syncing
			// guard.
			if (!await userLegal.TryGetConsentToProcessPersonalDataAsync())
			{
				return;
			}
			
			// A call made while a sync is in progress returns at once, so only one flow runs per
			// network.
			if (State == SocialNetworkState.Syncing)
			{
				return;
			}

			State = SocialNetworkState.Syncing;

			if (!await TryLoginAsync())
			{
				Debug.LogWarning($"Failed to login to {Type}, aborting");
				// Failures before the server is reached leave the network LoggedOut. Later server
				// failures leave it LoggedIn, because the network login itself succeeded.
				State = SocialNetworkState.LoggedOut;
				return;
			}
			
			Debug.LogWarning($"Social ({Type}): login successful, fetching user data");

			UserData data = await GetUserDataAsync();
			if (data == null)
			{
				Debug.LogWarning("Social: error during fetching user data, aborting");
				State = SocialNetworkState.LoggedOut;
				return;
			}

			string idInNetwork = data.userId;
			
			// The first status query passes false. A second query, passing true, is made only when
			// the account is linked to a different profile, and its raw save goes to the conflict
			// solver.
			var lockedSaveToCheck = await ServerApi.GetSocialStatus(Type, idInNetwork, false);
			if (!lockedSaveToCheck.IsOk)
			{
				Debug.LogWarning($"Failed to sync {Type} with server, aborting");
				State = SocialNetworkState.LoggedIn;
				return;
			}

			GetSocialStatusResponseData ossr = lockedSaveToCheck.Result;
			if (!ossr.IsLinked)
			{
				// An account that is not yet linked is linked to the current profile using the
				// network id and display name.
				var linkingResponse = await ServerApi.LinkSocialNetworkAsync(Type, idInNetwork, data.name);
				if (linkingResponse.IsOk)
				{
					CompleteSyncing();
				}
				else
				{
					State = SocialNetworkState.LoggedIn;	
				}
				return;
			}

			// The account is already linked to this device's profile, so there is nothing to
			// resolve.
			if (ossr.Id == LocallySavedData.ProfileId)
			{
				CompleteSyncing();
				return;
			}

			Debug.Log("result ID: " + ossr.Id + ", my ID: " + LocallySavedData.ProfileId);

			var unlockedSaveToApply = await ServerApi.GetSocialStatus(Type, idInNetwork, true);
			if (!unlockedSaveToApply.IsOk)
			{
				Debug.LogWarning($"Failed to sync {Type} with server, aborting");
				State = SocialNetworkState.LoggedIn;
				return;
			}
			// If the solver returns false, the network stays LoggedIn without being synced.
			if (!await SocialConflictSolver.SolveSocialConflict(Type, unlockedSaveToApply.Result.RawSave, idInNetwork))
			{
				State = SocialNetworkState.LoggedIn;
				return;
			}
			
			CompleteSyncing();
		}

		private void CompleteSyncing()
		{
			// State is set before the friends sync and the signal, so both see LoggedInAndSynced.
			State = SocialNetworkState.LoggedInAndSynced;
			TrySyncFriends();
			SocialNetworkStateChanged.Dispatch(Type, State);
		}

		/// <summary>
		/// Runs without being awaited. FriendsExpired is dispatched only after the server accepts
		/// the list of friend ids.
		/// </summary>
		private async void TrySyncFriends()
		{
			if (!SupportsFriends)
			{
				return;
			}

			UserData[] friends = await GetFriends();
			
			if ((await ServerApi.PostFriends(Type, friends.Select(data => data.userId).ToList())).IsOk)
			{
				Debug.Log("Social Networks: friends sync complete");
				FriendsExpired.Dispatch();
			}
		}

		public virtual void SignOut()
		{
			
		}
	}
}
