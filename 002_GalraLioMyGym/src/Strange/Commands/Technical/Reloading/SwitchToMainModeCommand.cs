/*
 * Switches the game mode to MainGame through the injected Game, the counterpart of the DemoLevel
 * switch.
 */
using GalraLio.MyGym.Logic.Core;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class SwitchToMainModeCommand : Command {
        [Inject] public Game Game { get; set; }

        public override void Execute() {
            Game.SwitchGameMode(GameMode.MainGame);
        }
    }
}
