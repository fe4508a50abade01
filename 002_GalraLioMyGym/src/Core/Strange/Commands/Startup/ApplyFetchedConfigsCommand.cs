/*
 * Fills every configurable from fetched config data during startup. Execute first waits at most 20
 * seconds for the in-app store to report initialization, then waits up to 5 seconds on the remote
 * fetcher, then hands each configurable to ConfigTypeFiller. Retain keeps the command alive across
 * the awaits, and the finally Release ends it even if filling throws; an error during the store
 * wait is only logged, and filling still runs.
 */
using System;
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class ApplyFetchedConfigsCommand : Command
	{
		protected Task waitingTask;
		
		[Inject(FetcherOrigin.Firebase)]
		public IConfigFetcher RemoteFetcher { get; set; }

		[Inject]
		public ConfigTypeFiller ConfigTypeFiller { get; set; }

		[Inject]
		public IConfigurableProvider ConfigurableProvider { get; set; }
		

		[Inject]
		public IIapStore IapStore { get; set; }
		
		public override async void Execute()
		{
			Retain();
			try {
				if (!IapStore.CompletedInit)
				{
					waitingTask = WaitForStoreToBeInit(Task.Delay(20000));
					await waitingTask;
				}
			} catch (Exception e) { Debug.LogException(e); }
			
			try {
				waitingTask = RemoteFetcher.WaitFor(Task.Delay(5000));
				await waitingTask;
				foreach (var configurable in ConfigurableProvider.Configurables)
					ConfigTypeFiller.Fill(configurable);
			} catch (Exception e) { Debug.LogException(e); }
			finally { Release(); }
		}
		
		private Task WaitForStoreToBeInit(Task delay)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			IapStore.InitializeComplete += (success) => tcs.SetResult(success);
			// WhenAny ends with whichever task finishes first and does not throw on timeout, so
			// after 20 seconds without the event startup simply moves on.
			return Task.WhenAny(delay, tcs.Task);
		}
	}
}
