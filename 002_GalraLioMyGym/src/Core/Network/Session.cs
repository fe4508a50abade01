/*
 * Manages the player's login state with the server. TryStartSession runs one startup login and
 * sets SessionStarted only when the result is OK. RefreshLogin works only after that. Both go
 * through Login, which sends a LoginRequest through NetworkCore and records the status, data and
 * new-client flag. It then saves the returned profile id in LocalData if it differs, and raises
 * onLoginSuccess. Controller is not injected, so it must be assigned before any login request
 * finishes.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Core.Network
{
    public class Session
    {
        /// <summary>
        /// This event is raised whenever the response carries login data, whatever value Status
        /// then holds.
        /// </summary>
        public event Action<LoginData> onLoginSuccess;

        [Inject]
        public LocallySavedData LocalData { get; set; }

        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        public ServerApi Controller { get; set; }

        public LoginStatus Status { get; private set; }

        public LoginData Data { get; private set; }

        public bool IsNewClient { get; private set; }

        public bool SessionStarted { get; private set; }

        /// <summary>
        /// Clearing Status and Data makes the next login send a new request. IsNewClient keeps its
        /// last value.
        /// </summary>
        public void Logout()
        {
            this.Data = null;
            this.Status = LoginStatus.NotInitialized;
            this.SessionStarted = false;
        }

        public async Task<LoginStatus> TryStartSession()
        {
            if (SessionStarted)
            {
                return LoginStatus.OK;
            }

            var rslt = await Login(true, true);
            if (rslt == LoginStatus.OK)
            {
                SessionStarted = true;
            }
            return rslt;
        }

        /// <summary>
        /// Before the session has started, this returns NotInitialized without sending anything.
        /// After a successful login it usually returns the cached OK, because Login skips the
        /// request while Status is OK and Data is set.
        /// </summary>
        public async Task<LoginStatus> RefreshLogin()
        {
            if (!SessionStarted)
            {
                return LoginStatus.NotInitialized;
            }
            return await Login();
        }

        private async Task<LoginStatus> Login(bool switchToSelf = false, bool startupLogin = false)
        {
            // An earlier successful login with data is reused, and no request is sent.
            if (this.Status == LoginStatus.OK && this.Data != null)
            {
                await AsyncTools.GetAwaiter(0);
                return Status;
            }

            var loginRequest = new LoginRequest(startupLogin, switchToSelf);
            var apiResponse = await NetworkCore.SendAsync(loginRequest);

            var loginData = apiResponse.Result;
            var isNewClientId = loginRequest.IsNewClientId;

            // Check login result and parse the data
            this.Status = apiResponse.IsOk ? apiResponse.Status : (LoginStatus)apiResponse.ErrorCode;

            this.Data = loginData;
            this.IsNewClient = isNewClientId;
            // This line fails with a null reference if Controller has not been assigned.
            Controller.isNewClientId = IsNewClient;

            // If the response has no data, the status becomes InvalidResponse whatever it was
            // before. Data has already been set to null here.
            if (loginData == null)
            {
                Status = LoginStatus.InvalidResponse;
                return Status;
            }

            // If login data is the same return OK
            var validUserId = LocalData.ProfileId != null;
            // A stored id that matches the new one skips saving. A null stored id always goes on
            // to save.
            if (validUserId && LocalData.ProfileId == loginData.profileId)
            {
                onLoginSuccess?.Invoke(loginData);
                return Status;
            }

            // An empty stored id and a changed id only produce different log messages; both go on
            // to save the new id.
            if (string.IsNullOrEmpty(LocalData.ProfileId))
            {
                Debug.Log("Profile (User) ID assigned: " + loginData.profileId + ".");
            }
            else
            {
                Debug.LogWarning("Profile (User) ID changed, resetting upload/download time stamps! Was: " + LocalData.ProfileId + ", now: " + loginData.profileId + ". This is normal when user re-linked to another profile.");
            }
            // Save user Id
            LocalData.SetProfileId(loginData.profileId);

            // This is raised after the new profile id is stored, so handlers see LocalData already
            // updated.
            onLoginSuccess?.Invoke(loginData);

            return Status;
        }
    }
}
