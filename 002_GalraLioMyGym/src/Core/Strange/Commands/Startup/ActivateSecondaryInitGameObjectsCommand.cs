/*
 * Dispatches a SetGameObjectActiveStateByTag request with tag "SecondaryInit" and state true. The
 * actual switching-on of the tagged objects is done by whatever listens to that signal.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ActivateSecondaryInitGameObjectsCommand : Command
    {
        [Inject]
        public SetGameObjectActiveStateByTag SetGameObjectActiveStateByTag { get; set; }

        public override void Execute()
        {
            SetGameObjectActiveStateByTag.Dispatch(new SetGameObjectActiveStateByTagRequest { ActivationState = true, Tag = "SecondaryInit" });
        }
    }
}
