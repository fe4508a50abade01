/*
 * Hides the splash and keeps the command sequence waiting until the hide reports it is done, by
 * passing Release as the callback.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class RemoveSplashCommand : Command
    {
        [Inject]
        public ISplash Splash { get; set; }

        public override void Execute()
        {
            Retain();

            Splash.Hide(Release);
        }
    }
}
