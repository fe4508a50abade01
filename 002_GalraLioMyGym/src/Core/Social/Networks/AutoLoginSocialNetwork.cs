/*
 * Base for networks that try to log in automatically at startup, keeping two per-network values in
 * PlayerPrefs: whether a login ever succeeded, and how many startup attempts remain. Subclasses
 * supply the actual login, and TryLoginAsync wraps it to update both values.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
	public abstract class AutoLoginSocialNetwork : SocialNetwork
	{
		protected abstract Task<bool> TryLoginAsyncInternal(bool silentLogin);
        
		private string WasConnectedKey => $"{Type}WasConnected";
		private string ConnectionAttemptKey => $"{Type}Attempts";

		protected virtual int ConnectionAttemptsCount => 3;
		
		public sealed override bool AutoLogin => WasConnected || ForceStartUpLoginsAttempts > 0;

		public override bool LoginAsynchronously => WasConnected;

		private bool WasConnected
		{
			get { return PlayerPrefs.GetString(WasConnectedKey) == "True"; }
			set { PlayerPrefs.SetString(WasConnectedKey, value.ToString()); }
		}

		private int ForceStartUpLoginsAttempts
		{
			// A missing key reads as the full count, and each failed login stores one less. With
			// 3, failures give 2, 1, 0, so AutoLogin turns false after three failures unless a
			// login once succeeded.
			get { return !PlayerPrefs.HasKey(ConnectionAttemptKey) ? ConnectionAttemptsCount : PlayerPrefs.GetInt(ConnectionAttemptKey);  }
			set { PlayerPrefs.SetInt(ConnectionAttemptKey, value); }
		}

		protected sealed override async Task<bool> TryLoginAsync()
		{
			bool isWasConnected = WasConnected;
			
			// Once any login has succeeded, later attempts pass true, asking the subclass for a
			// silent login.
			bool loginSuccess = await TryLoginAsyncInternal(isWasConnected);
			if (loginSuccess)
			{
				WasConnected = true;
			}
			else
			{
				ForceStartUpLoginsAttempts--;
			}
			
			return loginSuccess;
		}

		public override void SignOut()
		{
			base.SignOut();
			
			// Signing out restores the full attempt budget but leaves the saved connected flag
			// unchanged.
			ForceStartUpLoginsAttempts = ConnectionAttemptsCount;
		}
	}
}
