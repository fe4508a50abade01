using System;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
	public class GooglePlayNetwork : AutoLoginSocialNetwork
	{
		public override SocialNetworkType Type => SocialNetworkType.GooglePlay;

		public override bool SupportsScores => true;
		public override bool SupportsAchievements => true;

		protected override Task<bool> InitializeInternalAsync()
		{
#if UNITY_ANDROID
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
			return Task.FromResult(true);
#endif
			throw new Exception("Can not initialize Google Play implementation because current platform is not Android");
		}

		protected override async Task<bool> TryLoginAsyncInternal(bool silentLogin)
		{
			PlayGamesPlatform play = PlayGamesPlatform.Instance;
			Debug.Log($"Try to login to Google Play, auth already: {play.localUser.authenticated}, silent: {silentLogin}");
			if (play.localUser.authenticated)
			{
				return true;
			}

			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			play.Authenticate(loginSuccess => tcs.SetResult(loginSuccess), silentLogin);
			
			return await tcs.Task;
		}

		public override void SignOut()
		{
			PlayGamesPlatform.Instance.SignOut();
		}

		public override async Task<UserData> GetUserDataAsync()
		{
			if (!await TryLoginAsync())
			{
				Debug.Log("GooglePlay: can not fetch user data - login failed");
				return null;
			}

			PlayGamesPlatform play = PlayGamesPlatform.Instance;
			return new UserData(play.GetUserId(), play.GetUserDisplayName());
		}

		public override void ReportScore(long score, string leaderboardId)
		{
			PlayGamesPlatform play = PlayGamesPlatform.Instance;
			if (play.localUser.authenticated)
			{
				play.ReportScore(score, leaderboardId, result =>
				{
					if (!result)
					{
						Debug.LogError($"Failed to submit score {score} to leaderboard '{leaderboardId}'.");
					}
				});
			}
		}

		public override void ReportAchievement(string achievementId, float progressPercents)
		{
			PlayGamesPlatform play = PlayGamesPlatform.Instance;
			if (play.localUser.authenticated)
			{
				play.ReportProgress(achievementId, progressPercents, result =>
				{
					if (!result)
					{
						Debug.LogError($"Failed to submit progress ({progressPercents}) for achievement '{achievementId}'.");
					}
				});
			}
		}
	}
}
