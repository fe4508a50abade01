/*
 * Ends the injected network session by calling its Logout, with no checks or other work.
 */
using GalraLio.MyGym.Core.Network;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class LogOutFromSessionCommand : Command {
        [Inject] public Session Session { get; set; }
        
        public override void Execute() {
            Session.Logout();
        }
    }
}
