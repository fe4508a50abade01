using System.Collections.Generic;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Logic.Providers
{
    /// <summary>
    /// The mailbox feed: bundled, public (from the tables) and server news, newest first.
    /// </summary>
    public interface INewsProvider
    {
        bool HasUnreadMessages { get; }

        List<NewsEntry> GetNews();

        /// <summary>
        /// Adds a personal message; one already held (same Id) is ignored.
        /// </summary>
        void Register(NewsMessage personalMessage);

        void Prepare();
    }
}
