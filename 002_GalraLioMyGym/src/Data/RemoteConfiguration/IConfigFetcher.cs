using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// A config source that is fetched once at startup; defaults apply to keys the fetch does not
    /// return.
    /// </summary>
    public interface IConfigFetcher : IConfigProvider
    {
        void SetDefault(IDictionary<string, string> pairs);

        void StartFetching();

        /// <summary>
        /// Blocks until the fetch has ended.
        /// </summary>
        void Wait();

        /// <summary>
        /// Ends when the fetch has ended or the timeout task has, whichever is first.
        /// </summary>
        Task WaitFor(Task timeout);
    }
}
