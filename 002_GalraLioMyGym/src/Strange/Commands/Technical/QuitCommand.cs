/*
 * Sends a Quit analytics event carrying the injected critical-error flag as 1 or 0, skipped if no
 * analytics is injected, and then quits the application.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;

using UnityEngine;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
	public class QuitCommand : Command
	{
		// Inject
		[Inject] public bool CriticalError { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }

		public override void Execute()
		{
			Analytics?.GameEvent("Quit", "IsCriticalError", CriticalError ? 1 : 0);
			Application.Quit();
		}
	}
}
