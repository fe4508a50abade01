/*
 * Starts in-app store initialization and returns at once; ApplyFetchedConfigsCommand later waits
 * for the store to finish.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.IAP;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitializeInAppStoreCommand : Command
	{
		[Inject]
		public IIapStore IapStore { get; set; }

		public override void Execute()
		{
			IapStore.Init();
		}
	}
}
