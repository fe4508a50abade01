/*
 * Shows the splash and keeps the command sequence waiting until the show reports completion
 * through the Release callback.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class ShowSplashCommand : Command
    {
        [Inject]
        public ISplash Splash { get; set; }

        public override void Execute()
        {
            Retain();

            Splash.Show(Release);
        }
    }
}
