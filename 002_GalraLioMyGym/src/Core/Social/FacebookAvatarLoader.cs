/*
 * Fetches a Facebook user's large profile picture through the Graph API and turns the SDK callback
 * into a Task. Failures are logged and complete the task with null instead of faulting it.
 */
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social
{
    using Debug = UnityEngine.Debug;

    public class FacebookAvatarLoader : SocialNetworkAvatarLoader
    {
		public override SocialNetworkType Type => SocialNetworkType.Facebook;

        public override Task<Texture2D> GetAvatar(string userId)
        {
			TaskCompletionSource<Texture2D> tcs = new TaskCompletionSource<Texture2D>();

			// Each path through the callback completes the task source once, so the awaiting
			// caller is always resumed when the SDK invokes it.
			FB.API("/" + userId + "/picture?type=large", HttpMethod.GET, result =>
			{
				if (result != null
				    && !result.Cancelled
				    && result.Texture != null)
				{
					tcs.SetResult(result.Texture);
					return;
				}

				Debug.LogError("Facebook: 'GET /user/picture' request failed: " + (result != null ? result.Error : string.Empty) + ".");
				tcs.SetResult(null);
				return;
			});

			return tcs.Task;
		}        
    }
}
