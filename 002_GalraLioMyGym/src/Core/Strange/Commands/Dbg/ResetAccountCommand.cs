/*
 * Wipes the local account in a fixed order. It signs out of social services, clears PlayerPrefs,
 * optionally deletes the server account, deletes the persistent and temporary data folders, and
 * then dispatches QuitFromApp with false.
 */
using System.IO;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Dbg
{
    public class ResetAccountCommand : DebugCommand
    {
        [Inject]
        public bool DeleteFromServer { get; set; }

        [Inject]
        public QuitFromApp QuitFromApp { get; set; }
        
        [Inject]
        public ISocialManager SocialManager { get; set; }
        
        [Inject]
        public IServerApi ServerApi { get; set; }
        

        protected override async void DebugAction()
        {
            SocialManager.SignOutEveryWhere();
            PlayerPrefs.DeleteAll();
            // The directories are only deleted after the server call completes, so an exception
            // from that call ends the method before any local files are removed.
            await TryToRemoveAccountFromSevrver();
            new DirectoryInfo(Application.persistentDataPath).Delete(true);
            new DirectoryInfo(Application.temporaryCachePath).Delete(true);
            QuitFromApp.Dispatch(false);
        }

        private async Task TryToRemoveAccountFromSevrver()
        {
            if (!DeleteFromServer) return;
            await ServerApi.DeleteAccount();
        }
    }
}
