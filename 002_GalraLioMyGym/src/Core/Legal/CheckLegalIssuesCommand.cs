/*
 * Startup command that keeps itself retained while the asynchronous legal startup check runs and
 * releases once it completes.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Legal;

namespace GalraLio.MyGym.Core.Legal
{
    public class CheckLegalIssuesCommand : Command
    {
        [Inject]
        public IUserLegal UserLegal { get; set; }

        public override async void Execute()
        {
            Retain();
            await UserLegal.PerformStartupCheck();
            Release();
        }
    }
}
