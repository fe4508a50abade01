using System.Collections.Generic;
using GalraLio.MyGym.Core.Social.Networks;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Gives the social networks the platform offers for login.
    /// </summary>
    public interface ISocialNetworksProvider
    {
        List<SocialNetwork> Networks { get; }
    }
}
