/*
 * Reports whether a tutorial is running, treating an unset LogicTutorial as not running.
 */
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Core.Advertisements {
	public class TutorialStateProvider : ITutorialStateProvider {

		public LogicTutorial LogicTutorial { get; set; }

		public bool IsAnyTutorialRunning => LogicTutorial?.IsAnyTutorialRunning ?? false;
	}
}
