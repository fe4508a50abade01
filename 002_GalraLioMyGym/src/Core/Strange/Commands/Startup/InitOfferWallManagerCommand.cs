/*
 * Prepares the offer wall manager at startup only when the game runs in main mode; in other modes
 * the command does nothing.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitOfferWallManagerCommand : Command
	{
		[Inject] 
		public IOfferWallManager OfferWallManager { get; set; }

		[Inject]
		public Logic.Core.Game Game { get; set; }

		public override void Execute()
		{
			if (Game.IsInMainMode)
			{
				OfferWallManager.Prepare();
			}
		}
	}
}
