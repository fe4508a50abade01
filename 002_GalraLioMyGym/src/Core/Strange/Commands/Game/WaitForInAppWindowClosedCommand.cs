/*
 * Holds the command sequence while an InApp window is open. It retains when the current window is
 * InApp and releases once an InApp window closes; otherwise it releases at once.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public sealed class WaitForInAppWindowClosedCommand : Command
    {
        /// <summary>
        /// Resolves to null when GUIRoot.instance is null, which leads to the release branch.
        /// </summary>
        private WindowManager WindowManager => GUIRoot.instance?.windows;
        public override void Execute()
        {
            var view = WindowManager?.CurrentWindow;
            if (view != null && view.Type is View.UI.WindowTypes.InApp)
            {
                Retain();
                WindowManager.OnWindowCloseEvent += WindowManagerOnOnWindowCloseEvent;
            }
            else
            {
                Release();
            }
        }

        private void WindowManagerOnOnWindowCloseEvent(WindowType type)
        {
            if(!(type is View.UI.WindowTypes.InApp)) return;
            WindowManager.OnWindowCloseEvent -= WindowManagerOnOnWindowCloseEvent;
            Release();
        }
    }
}
