// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): nobody is signed in
// unless a test calls PlayGamesPlatform.SetTestUser; authentication without one reports failure. Scores and
// achievement progress are accepted only for a signed-in user.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration() { }

        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        public bool authenticated { get; internal set; }
        public string id { get; internal set; } = string.Empty;
        public string userName { get; internal set; } = string.Empty;
    }

    public class PlayGamesPlatform
    {
        private static string testId, testName;

        private PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        /// <summary>Test hook: a user the next Authenticate signs in.</summary>
        public static void SetTestUser(string id, string name)
        {
            testId = id;
            testName = name;
        }

        /// <summary>Test hook: no user, nobody signed in.</summary>
        public static void ResetTest()
        {
            testId = testName = null;
            Instance = new PlayGamesPlatform();
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (testId != null)
            {
                localUser.authenticated = true;
                localUser.id = testId;
                localUser.userName = testName;
            }
            callback?.Invoke(localUser.authenticated);
        }

        public void SignOut()
        {
            localUser.authenticated = false;
            localUser.id = localUser.userName = string.Empty;
        }

        public string GetUserId() => localUser.id;
        public string GetUserDisplayName() => localUser.userName;

        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(localUser.authenticated);
        public void ReportProgress(string achievementId, double progress, Action<bool> callback) => callback?.Invoke(localUser.authenticated);
    }
}
