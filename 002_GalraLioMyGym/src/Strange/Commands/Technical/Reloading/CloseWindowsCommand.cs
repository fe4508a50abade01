/*
 * Dispatches the window hide request with no arguments; the command does nothing else.
 */
using GalraLio.MyGym.Core.Strange.Signals;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class CloseWindowsCommand : Command {
        [Inject] public WindowHideRequest WindowHideRequest { get; set; }

        public override void Execute() {
            WindowHideRequest.Dispatch();
        }
    }
}
