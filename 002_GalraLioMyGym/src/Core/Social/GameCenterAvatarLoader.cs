/*
 * Avatar loader for the Game Center network type that fetches nothing: every request completes at
 * once with a null texture.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social
{
    public class GameCenterAvatarLoader : SocialNetworkAvatarLoader
    {
        public override SocialNetworkType Type => SocialNetworkType.GameCenter;

        public override Task<Texture2D> GetAvatar(string userId)
        {
            return Task.FromResult<Texture2D>(null);
        }
    }
}
