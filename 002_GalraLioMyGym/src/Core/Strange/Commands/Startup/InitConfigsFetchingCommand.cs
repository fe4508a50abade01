/*
 * Runs the local config fetch to completion and passes all its pairs to the remote fetcher as
 * defaults. Only then does it start the remote fetch, without waiting for it.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitConfigsFetchingCommand : Command
	{
		[Inject(FetcherOrigin.Local)]
		public IConfigFetcher LocalFetcher { get; set; }
		
		[Inject(FetcherOrigin.Firebase)]
		public IConfigFetcher RemoteFetcher { get; set; }

		public override void Execute()
		{
			LocalFetcher.StartFetching();
			LocalFetcher.Wait();
			RemoteFetcher.SetDefault(LocalFetcher.GetAllConfigPairs());
			RemoteFetcher.StartFetching();
		}
	}
}
