/*
 * Runs the social network's initialize and login-and-sync steps against a fake server that records
 * each call and reports the account as not linked. The Facebook SDK's test mode supplies the
 * signed-in user. The test expects the account to end linked and synced, with an empty friends
 * list posted.
 */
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
                // Each record is the method name and first argument, then the second argument or
                // its count when it is a list of ids; link calls also append the third. An empty
                // friends list therefore reads as PostFriends Facebook 0.
                calls.Add(name + " " + string.Join(" ", args[0], args[1] is List<string> ids ? ids.Count : args[1]) + (name == "LinkSocialNetworkAsync" ? " " + args[2] : ""));
                // GetSocialStatus gets the typed response with IsLinked false; every other call
                // gets a plain OK response.
                return name == "GetSocialStatus"
                    ? Task.FromResult(new ApiResponse<GenericResponseStatus, GetSocialStatusResponseData> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok, Result = new GetSocialStatusResponseData { IsLinked = false } })
                    : (object) Task.FromResult(new ApiResponse<GenericResponseStatus> { GenericStatus = GenericNetworkStatus.OK, Status = GenericResponseStatus.Ok });
            });
            // Every legal call resolves to true.
            var legal = Fake<IUserLegal>.With((name, args) => Task.FromResult(true));
            var network = new FacebookNetwork { ServerApi = server, SocialNetworkStateChanged = new SocialNetworkStateChanged(), FriendsExpired = new FriendsExpired() };
            // The SDK's test state is static, so it is reset before the run and again in finally.
            FB.ResetTest();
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
            // The order is checked too: status first, then linking, then the friends post.
            Assert.Equal(new[] { "GetSocialStatus Facebook fb-1", "LinkSocialNetworkAsync Facebook fb-1 Ann", "PostFriends Facebook 0" }, calls);
        }
    }
}
