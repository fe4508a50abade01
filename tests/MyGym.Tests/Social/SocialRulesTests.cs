/*
 * Both tests drive FacebookNetwork's login and sync against fake server and legal services, with
 * the Facebook SDK in test mode for one signed-in user. The first records every server call and
 * checks that an account the server reports as unlinked is linked, then has its friends posted,
 * and ends synced. The second has the server report the account linked to another profile with a
 * packed save, while every other server call fails; the login must still finish, logged in but not
 * synced. Each test resets the SDK's test state in a finally block, so a failed login cannot leave
 * its user to later tests.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using Xunit;

namespace MyGym.Tests.Social
{
    /// <summary>The social login's rule with a user signed in, which the start program cannot have (sign-in has no user).</summary>
    public class SocialRulesTests
    {
        [Fact]
        public async Task SignedInAccountUnknownToTheServerIsLinkedAndItsFriendsPosted()
        {
            var calls = new List<string>();
            var server = Fake<IServerApi>.With((name, args) =>
            {
                // Each call is logged as its name and first two arguments. A list in second place
                // is logged by its count, so an empty friend list reads "PostFriends Facebook 0".
                // Only the link call also logs its third argument, the user's name.
                calls.Add(name + " " + string.Join(" ", args[0], args[1] is List<string> ids ? ids.Count : args[1]) + (name == "LinkSocialNetworkAsync" ? " " + args[2] : ""));
                // Only GetSocialStatus gets a typed result, with IsLinked false. Any other call
                // gets a plain OK response, cast to object so both branches share one type.
                return name == "GetSocialStatus"
                    ? Task.FromResult(new ApiResponse<GenericResponseStatus, GetSocialStatusResponseData> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok, Result = new GetSocialStatusResponseData { IsLinked = false } })
                    : (object) Task.FromResult(new ApiResponse<GenericResponseStatus> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok });
            });
            // The legal check answers true to any call, so it never stops the login.
            var legal = Fake<IUserLegal>.With((name, args) => Task.FromResult(true));
            var network = new FacebookNetwork { ServerApi = server, SocialNetworkStateChanged = new SocialNetworkStateChanged(), FriendsExpired = new FriendsExpired() };
            FB.ResetTest();
            // The SDK must be reset before the test user is set.
            FB.SetTestUser("fb-1", "Ann", "user_friends", "public_profile");
            try
            {
                await network.InitializeAsync();
                await network.LoginAndSync(legal);
            }
            finally
            {
                FB.ResetTest();
            }

            Assert.Equal(SocialNetworkState.LoggedInAndSynced, network.State);
            // The order is part of the check: status first, then link, then the friends post.
            Assert.Equal(new[] { "GetSocialStatus Facebook fb-1", "LinkSocialNetworkAsync Facebook fb-1 Ann", "PostFriends Facebook 0" }, calls);
        }

        /// <summary>The account belongs to another profile; its cloud save is chosen (first session) and the server
        /// refuses the restore: the login ends, not synced, instead of waiting for ever.</summary>
        [Fact]
        public async Task RefusedRestoreOfTheChosenCloudSaveEndsTheLoginUnsynced()
        {
            var parser = new SaveParser();
            var packer = new SavePacker();
            var profile = new ProfileSaveModel { data = new PlayerProfileData { experience = 10, level = 7 } };
            // The cloud save is built like a real one: a SaveModel holding only a level-7 profile,
            // turned into JSON, packed, then Base64-encoded.
            var rawSave = Convert.ToBase64String(packer.Pack(parser.ToJson(new SaveModel(new SerializationHeader(DateTime.UtcNow), new List<IComponentSave> { profile }))));
            // Any call except the status check fails with ConnectionFailed, and that includes the
            // restore of the chosen save.
            var server = Fake<IServerApi>.With((name, args) => name == "GetSocialStatus"
                ? Task.FromResult(new ApiResponse<GenericResponseStatus, GetSocialStatusResponseData> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok, Result = new GetSocialStatusResponseData { IsLinked = true, Id = "other", RawSave = rawSave } })
                : (object) Task.FromResult(new ApiResponse<GenericResponseStatus> { GenericStatus = GenericNetworkStatus.ConnectionFailed }));
            var solver = new ManualSocialConflictSolver
            {
                SavePipeline = new SavePipeline { SavePacker = packer, SaveConverter = new SaveConverter(), SaveParser = parser },
                ServerApi = server, Game = new Game { IsFirstSession = true },
            };
            var network = new FacebookNetwork { ServerApi = server, SocialConflictSolver = solver, LocallySavedData = new LocallySavedData(), SocialNetworkStateChanged = new SocialNetworkStateChanged(), FriendsExpired = new FriendsExpired() };
            FB.ResetTest();
            FB.SetTestUser("fb-1", "Ann", "user_friends", "public_profile");
            try
            {
                await network.InitializeAsync();
                var login = network.LoginAndSync(Fake<IUserLegal>.With((name, args) => Task.FromResult(true)));
                // WhenAny returns the login task only if it ends before the 5000 ms delay.
                // Otherwise it returns the delay, and Assert.Same fails.
                Assert.Same(login, await Task.WhenAny(login, Task.Delay(5000)));
            }
            finally
            {
                FB.ResetTest();
            }

            // A refused restore ends at LoggedIn, one state short of LoggedInAndSynced.
            Assert.Equal(SocialNetworkState.LoggedIn, network.State);
        }
    }
}
