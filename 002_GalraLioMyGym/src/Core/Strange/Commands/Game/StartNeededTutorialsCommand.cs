/*
 * Asks LogicTutorial to start the tutorial sequences it deems needed; the command has no
 * conditions of its own and does not retain.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game {
    public class StartNeededTutorialsCommand : Command
    {
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public override void Execute()
        {
            LogicTutorial.StartNeededSequences();
        }
    }
}
