/*
 * Passes the injected bool to the HUD's mode-select strategy as its global-view setting. The
 * null-conditional chain turns the command into a no-op when GUIRoot.instance, its hud or the
 * strategy is missing, so it can run before the UI exists.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class SetHudGlobalViewModeCommand : Command
    {
        [Inject]
        public bool SwitchToGlobalView
        {
            get;
            set;
        }

        public override void Execute()
        {
            GUIRoot.instance?.hud?.ModeSelectStrategy?.SetGlobalView(SwitchToGlobalView);
        }
    }
}
