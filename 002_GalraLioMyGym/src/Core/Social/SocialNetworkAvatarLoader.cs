/*
 * Base for per-network avatar loaders: each one reports its network type and fetches a user's
 * picture asynchronously.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social
{
	public abstract class SocialNetworkAvatarLoader
	{
		public abstract SocialNetworkType Type { get; }

		public abstract Task<Texture2D> GetAvatar(string userId);
	}
}
