using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Social
{
    /// <summary>From the program's start: friends, social login, visits, server messages, leaderboard.</summary>
    public class SocialJobsTests
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>A first run makes the player of the client folder (its save on the device and on the server);
        /// returns its client id.</summary>
        private static string NewPlayer(GameRun game, string client = null)
        {
            var before = Clients(game).Keys.ToList();
            Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal, client));
            return Clients(game).Keys.Except(before).Single();
        }

        private static Dictionary<string, string> Clients(GameRun game)
        {
            var file = Path.Combine(game.Root, "server", "clients.json");
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        private static string Post(GameRun game, string path, string json = "{}")
            => Http.PostAsync($"http://127.0.0.1:{game.Port}/api/{path}", new StringContent(json, Encoding.UTF8, "application/json")).Result.StatusCode.ToString();

        /// <summary>The player's save raised to the level where the friends (5) or the leaderboard (12) open, with
        /// the tutorials done, on the device and on the server, as a long-played save would be.</summary>
        private static void Raise(GameRun game, string cid, int level)
        {
            var bytes = game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = level;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
            });
            Assert.Equal("OK", Post(game, "profile/" + cid, $"{{\"save\":\"{Convert.ToBase64String(bytes)}\",\"client_time\":\"{DateTime.UtcNow:O}\"}}"));
        }

        private static JsonElement Profile(GameRun game, string cid)
            => JsonDocument.Parse(File.ReadAllText(Path.Combine(game.Root, "server", "profiles", Clients(game)[cid] + ".json"))).RootElement;

        [Fact]
        public void HelpGivenByAnotherPlayerArrivesFromTheMailbox()
        {
            using var game = new GameRun();
            var cid = NewPlayer(game);
            Assert.Equal("Created", Post(game, "login/helper-cid"));
            Assert.Equal("OK", Post(game, $"help/helper-cid/{Clients(game)[cid]}/provide/equip/0"));

            var log = game.Run("--frames 700");

            Assert.Contains("[Report] server messages: EquipmentFixedMessage (EquipmentId: 0", log);
        }

        [Fact]
        public void FriendsWindowFindsFollowsAndUnfollowsAnotherPlayer()
        {
            using var game = new GameRun();
            var other = NewPlayer(game, Path.Combine(game.Root, "other"));
            var cid = NewPlayer(game);
            Raise(game, cid, 5);

            // The Find tab lists the stranger the server suggests: visiting its gym and following the owner makes it
            // a followee; the Followers tab lists it with its Unfollow, which the confirmation carries out.
            var log = game.Run("--frames 1300 --click 800:friends,830:tabFind,860:friend0/btnVisit,1120:gymOwner/btnFollow,1200:HUD/back");
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.FriendsList", log);
            Assert.Contains("Loading step 'DownloadingFriend'", log);
            Assert.Equal(Clients(game)[other], Profile(game, cid).GetProperty("Followees")[0].GetString());

            // The back button cancels the first Unfollow and re-opens the Followers tab, where the second is confirmed.
            log = game.Run("--frames 1100 --click 800:friends,850:tabFollowers,880:friend0/btnUnfollow,1000:friend0/btnUnfollow,1030:btnConfirm --keys 910:Cancel");
            Assert.DoesNotContain("nothing to click", log);
            Assert.Equal(0, Profile(game, cid).GetProperty("Followees").GetArrayLength());
            Assert.Contains($"[Report] friends window: tab 1, rows:; of all: Lina (Friend) {Clients(game)[other]} (Stranger)", log);
        }

        [Fact]
        public void FacebookConnectWithoutSignedInUserLinksNothing()
        {
            using var game = new GameRun();
            var cid = NewPlayer(game);
            Raise(game, cid, 5);

            var log = game.Run("--frames 900 --click 800:friends,850:btnConnectFacebook");

            Assert.Contains("Trying to login to Facebook", log);
            Assert.Contains("Failed to login to Facebook, aborting", log);
            Assert.Equal(0, Profile(game, cid).GetProperty("Networks").GetArrayLength());
            Assert.Contains("[Report] friends window: tab", log);
            Assert.DoesNotContain("; loading", log); // the failed connect leaves the window out of its loading state
        }

        [Fact]
        public void VisitLeaderboardPlayerFollowLikeAndReturn()
        {
            using var game = new GameRun();
            var friend = NewPlayer(game, Path.Combine(game.Root, "friend"));
            var cid = NewPlayer(game);
            Raise(game, cid, 12);
            var place = Clients(game).Values.Where(pid => File.ReadAllText(Path.Combine(game.Root, "server", "profiles", pid + ".json")).Contains("\"Save\":\"")).OrderBy(pid => pid, StringComparer.Ordinal).ToList().IndexOf(Clients(game)[friend]);

            var log = game.Run($"--frames 1500 --click 800:hq,850:leaderboard,950:record{place}/btnVisit,1200:gymOwner/btnFollow,1220:likes/btnLike,1300:HUD/back");

            Assert.Contains("Loading step 'DownloadingFriend'", log);
            Assert.Contains("[Report] gym: own", log);
            Assert.DoesNotContain("[Exception]", log); // each mode's presenters find what its context binds
            Assert.Equal(Clients(game)[friend], Profile(game, cid).GetProperty("Followees")[0].GetString());
            Assert.Equal(Clients(game)[cid], Profile(game, friend).GetProperty("LikedBy")[0].GetString());
        }

        [Fact]
        public void LeaderboardJumpsToOwnPlace()
        {
            using var game = new GameRun();
            Raise(game, NewPlayer(game), 12);

            var log = game.Run("--frames 950 --click 800:hq,850:leaderboard,900:btnMe");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.Leaderboard", log);
            Assert.Contains("[Report] leaderboard: from place -9, friends only False, 1 records, my place 1", log);
        }
    }
}
