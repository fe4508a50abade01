/*
 * Finds the first loaded PresenterSpawner in the scene and asks it to add its presenters.
 */
using System;
using BridgeBinder;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitPresentersCommand : Command
	{
		public override void Execute()
		{
			var presenterSpawner = UnityEngine.Object.FindObjectOfType<PresenterSpawner>();
			presenterSpawner.AddPresenters();
		}
	}
}
