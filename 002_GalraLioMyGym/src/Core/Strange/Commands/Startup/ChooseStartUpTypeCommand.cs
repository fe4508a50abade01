/*
 * Picks between the first-run and usual startup sequences and makes sure LocallySavedData has a
 * client id. In read-only mode it goes straight to the usual sequence and skips the local data
 * checks. Otherwise it tests for first startup before CheckLocalData runs, so that test sees the
 * state from before any restore. Each branch tags Crashlytics with a NewUser key, sends an
 * analytics event and dispatches its own signal.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using GalraLio;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ChooseStartUpTypeCommand : Command
    {
        /// <summary>
        /// 18 is a multiple of 3, so the Base64 form of the id is always 24 characters with no '='
        /// padding.
        /// </summary>
        private static readonly int clientIdBytesLength = 18;

        [Inject]
        public Logic.Core.Saves.LocallySavedData Data
        {
            get;
            set;
        }

        [Inject]
        public Logic.Core.Game Game
        {
            get;
            set;
        }

        [Inject]
        public Core.Analytics.IAnalytics Analytics
        {
            get;
            set;
        }

        [Inject("Offline")]
        public Logic.Core.Saves.ISaveIoWorker SaveWorker
        {
            get;
            set;
        }

        [Inject]
        public Core.Network.LocalNetworkData LocalNetworkData
        {
            get;
            set;
        }

        [Inject]
        public Signals.InitialStartUpSequence InitialStartUpSequence
        {
            get;
            set;
        }

        [Inject]
        public Signals.UsualStartupSequence UsualStartupSequence
        {
            get;
            set;
        }

        public override void Execute()
        {
            if(Game.IsReadOnly)
            {
                UsualStartup();
                return;
            }

            // IsFirstStartup must run before CheckLocalData, because CheckLocalData always leaves
            // Data with a client id, which would make every start look like a usual one.
            if(IsFirstStartup())
            {                
                CheckLocalData();
                InitialStartup();
                return;
            }
            else
            {
                CheckLocalData();
                UsualStartup();
                return;
            }
        }

        /// <summary>
        /// Tries the sources in order and stops at the first success: the main saved data, then
        /// converted network data, then a cache-backed copy. It generates a new random id only if
        /// all three fail.
        /// </summary>
        private void CheckLocalData()
        {
            if (Data.TryRestore() || LocalNetworkData.TryConvertFromNetworkData())
            {
                return;
            }

            // The temporary LocallySavedData reads through CacheLocalDataSaver and shares Data's
            // Game. Only its ProfileId and ClientId are copied into the injected instance.
            var localCacheSave = new Logic.Core.Saves.LocallySavedData();
            localCacheSave.LocalDataSaver = new Logic.Core.Saves.CacheLocalDataSaver();
            localCacheSave.Game = Data.Game;

            if (localCacheSave.TryRestore())
            {
                this.Data.SetProfileId(localCacheSave.ProfileId);
                this.Data.InitWithClientId(localCacheSave.ClientId);
                return;
            }

            this.Data.InitWithClientId(GenerateClientId());
        }

        private bool IsFirstStartup()
        {
            // Blocks the calling thread until the offline save read finishes. Any stored save
            // means this is not the first startup.
            var task = SaveWorker.Read();
            task.Wait();

            if (task.Result != null)
            {
                return false;
            }

            // A client id already present, for example one set earlier by the debug settings
            // check, also counts as an existing user.
            if(this.Data.ClientId != null)
            {
                return false;
            }

            return true;
        }

        private void UsualStartup()
        {
            Fabric.Crashlytics.Crashlytics.SetKeyValue("NewUser", "no");

            Analytics.GameEvent("Startup: Existing User");

            UsualStartupSequence.Dispatch();
        }

        private void InitialStartup()
        {
            Fabric.Crashlytics.Crashlytics.SetKeyValue("NewUser", "yes");

            Analytics.GameEvent("Startup: New User");

            InitialStartUpSequence.Dispatch();
        }

        private string GenerateClientId()
        {
            byte[] key = new byte[clientIdBytesLength];
            new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(key);
            // Swapping '+' for '-' and '/' for '_' gives the URL-safe Base64 alphabet. The 18
            // random bytes become a 24-character id.
            return System.Convert.ToBase64String(key).Replace('+', '-').Replace('/', '_');
        }
    }
}
