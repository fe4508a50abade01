/*
 * Puts the game into read-only mode when the debug settings name a client id or a profile id. If
 * both are empty, nothing happens. Otherwise the game switches to read-only and the conflict
 * solver is rebound to RemoteOnlyConflictSolver. The local client id is then set either straight
 * from the settings or, when only a profile id is given, by asking the server to convert it.
 * Retain and Release keep the command sequence waiting during that server call.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Network.Requests.Admin;
using GalraLio.MyGym.Core.Strange.Commands.Dbg;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class CheckDebugSettingsCommand : DebugCommand
    {
        /// <summary>
        /// Stays null unless InitAdminKey runs, which happens only in builds that define DEBUG.
        /// </summary>
        private string adminKey;

        [Inject]
        public Logic.DebugSettings DebugSettings { get; set; }

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        [Inject]
        public Logic.Core.Saves.LocallySavedData LocallySavedData { get; set; }

        [Inject]
        public IServerApi ServerApi { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        protected async override void DebugAction()
        {
            var camSettingsData = DebugSettings.Data;

            // The early return needs both ids to be empty. For example, ClientId "" with ProfileId
            // "p1" goes on to the server lookup.
            if (string.IsNullOrEmpty(camSettingsData.ClientId))
            {
                if (string.IsNullOrEmpty(camSettingsData.ProfileId))
                {
                    return;
                }
            }

            Debug.LogWarning("Readonly mode activated, cid: " + camSettingsData.ClientId + ", pid: " + camSettingsData.ProfileId);

            Game.SwitchToReadOnly();

            // Unbind comes before Bind so that later injections of IAutoConflictSolver resolve to
            // RemoteOnlyConflictSolver instead of the earlier binding.
            Binder.Unbind<IAutoConflictSolver>();
            Binder.Bind<IAutoConflictSolver>().To<RemoteOnlyConflictSolver>();

            // A configured client id takes precedence over a profile id. This path finishes
            // synchronously, so it never calls Retain.
            if (string.IsNullOrEmpty(camSettingsData.ClientId) == false)
            {
                LocallySavedData.InitWithClientId(camSettingsData.ClientId);
                
                    return;
            }
            
            // Retain is reached only on the profile-id path, because the await below would
            // otherwise let the sequence move on before the client id is set.
            Retain();

            InitAdminKey();

            ApiResponse<GenericResponseStatus, GetClientIdResponseData> resp = 
                await ServerApi.GetCidAsync(camSettingsData.ProfileId, adminKey);

            if(resp.IsOk == false)
            {
                Debug.LogError("Error while converting Pid to Cid");
                return;
            }

            Debug.LogWarning("Setting cid to " + resp.Result.cid);

            LocallySavedData.InitWithClientId(resp.Result.cid);
            
            Release();
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void InitAdminKey()
        {
            this.adminKey = "ADMIN_KEY_PLACEHOLDER";
        }
    }
}
