/*
 * Runs every API request through one gate. It rejects calls when the device is offline or the game
 * is read-only, fills in shared settings, boots and logs in when the request asks for it, then
 * executes through a RequestCache under a global cancellation token. The typed SendAsync methods
 * wrap this, turn exceptions into statuses, and feed each result into CachedStatus, which is
 * broadcast through NetworkStatusChanged when it changes. The cache is cleared whenever the app
 * resumes from pause.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class XNetworkCore : INetworkStatusChecker
    {
        /// <summary>
        /// Store last boot request status to return cached value until it is retried.
        /// </summary>
        public BootData NetBootData { get; private set; }
        public GenericNetworkStatus BootStatus { get; private set; }

        /// <summary>
        /// Store last network exception status and network error to return cached status from all network calls until it is retried.
        /// </summary>
        public GenericNetworkStatus CachedStatus { get; private set; } = GenericNetworkStatus.OK;

        /// <summary>
        /// Recheck and return status (network status are otherwise only updated after online query).
        /// </summary>
        public GenericNetworkStatus CurrentStatus
        {
            get
            {
                // The live reachability check only overrides an OK cache, so a stored error keeps
                // being reported until a later call changes it.
                if (CachedStatus == GenericNetworkStatus.OK && Application.internetReachability == NetworkReachability.NotReachable)
                    return GenericNetworkStatus.NetworkUnavailable;
                return CachedStatus;
            }
        }

        [Inject]
        public NetworkStatusChanged NetworkStatusChanged   { get; set; }
        [Inject]
        public NetworkSettings NetworkSettings             { get; set; }
        [Inject]
        public JsonSerializerSettings JsonSerializerSettings { get; set; }
        [Inject]
        public Session Session                             { get; set; }
        [Inject]
        public Game Game                                   { get; set; }
        [Inject]
        public LocallySavedData LocallySavedData            { get; set; }
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        private readonly RequestCache cache = new RequestCache();

        // Global cancellation token source to cancel all network communication on level transitions or similar
        private CancellationTokenSource globalCancellationTokenSource = new CancellationTokenSource();

        public string CurrentClientId
        {
            get{ return LocallySavedData.ClientId; }
        }

        [PostConstruct]
        public void Init()
        {
            ApplicationPausedSignal.AddListener(paused =>
            {
                if (!paused)
                    cache.ResetCache();
            });
        }

        /// <summary>
        /// Cancel pending and running requests that are responding to CancellationToken throws OperationCancelledExcception!
        /// </summary>
        public void CancelAllRequests()
        {
            // Running requests see the old token cancelled, while the fresh source lets later
            // requests start normally.
            globalCancellationTokenSource.Cancel();
            globalCancellationTokenSource = new CancellationTokenSource();
        }

        public async Task<GenericNetworkStatus> ExecuteRequestAsync(ApiRequest request)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return GenericNetworkStatus.NetworkUnavailable;

            if (Game.IsReadOnly && !request.IsAllowedInReadOnly)
            {
                Debug.LogWarning($"Executing {request} is forbidden in readonly mode");
                return GenericNetworkStatus.ForbiddenInReadOnly;
            }

            request.Settings = NetworkSettings.Data;
            request.JsonSerializer = JsonSerializerSettings;
            request.CurrentClientId = CurrentClientId;

            if (request.NeedBootRequest)
            {
                // Every request that needs booting triggers a new boot request. Its result
                // replaces the stored BootData and BootStatus, and any non-OK status ends this
                // call.
                BootStatus = await BootAsync(request);
                if (BootStatus != GenericNetworkStatus.OK)
                {
                    Debug.Log($"Returning Boot Status {BootStatus}");
                    return BootStatus;
                }
            }
            // Requests that skip booting still receive the last stored BootData, which is null
            // until a boot has run.
            request.BootData = NetBootData;

            if (request.NeedLogin)
            {
                var loginStatus = await Session.RefreshLogin();
                if (loginStatus != LoginStatus.OK)
                    return (GenericNetworkStatus)loginStatus;
            }

            await cache.GetOrExecuteRequest(request, globalCancellationTokenSource.Token);
            // The request's own GenericStatus is returned; InternalSendAsync then overwrites it
            // with this value or with a status mapped from an exception.
            return request.GenericStatus;
        }
        
        private async Task<GenericNetworkStatus> BootAsync(ApiRequest request)
        {
            // The boot goes through SendAsync, so its outcome also updates CachedStatus.
            var bootResponse = await SendAsync(new BootRequest(request));
            // Boot data is stored even when the boot fails, and a transport-level failure takes
            // precedence over the status reported by the boot response.
            NetBootData = bootResponse.Result;

            if (bootResponse.GenericStatus != GenericNetworkStatus.OK)
                return bootResponse.GenericStatus;

            return bootResponse.Status;
        }

        public async Task<ApiResponse<TStatus>> SendAsync<TStatus>(ApiRequest<TStatus> request) where TStatus : struct
        {
            // InternalSendAsync returns the same request object, so casting it back to its typed
            // form reads the response it filled in.
            return ((ApiRequest<TStatus>)await InternalSendAsync(request)).Response;
        }

        public async Task<ApiResponse<TStatus, TResult>> SendAsync<TStatus, TResult>(ApiRequest<TStatus, TResult> request) where TStatus : struct
        {
            return ((ApiRequest<TStatus, TResult>)await InternalSendAsync(request)).Response;
        }

        private async Task<ApiRequest> InternalSendAsync(ApiRequest request)
        {
            GenericNetworkStatus status;
            try
            {
                status = await ExecuteRequestAsync(request);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as NotInitialized and any other exception as
                // ConnectionFailed, so SendAsync callers get a status instead of an exception.
                Debug.LogWarning($"Call to {request.Uri} was cancelled (probably due to scene reload)");
                status = GenericNetworkStatus.NotInitialized;
            }
            catch (Exception e)
            {
                Debug.LogError($"Exception during call to {request.Uri}: {e}");
                status = GenericNetworkStatus.ConnectionFailed;
            }

            UpdateNetworkStatus(status);
            request.GenericStatus = status;
            return request;
        }

        private void UpdateNetworkStatus(GenericNetworkStatus status)
        {
            // Statuses with value 0, with a value above 1, or equal to ForbiddenInReadOnly are
            // collapsed to value 1, so this only stores 1 or a negative value. For example, 0 and
            // 5 both become 1 while -2 stays -2. The signal is dispatched only on an actual
            // change.
            int newPriority = Convert.ToInt32(status);
            if (newPriority > 1 ||
                newPriority == 0 ||
                status == GenericNetworkStatus.ForbiddenInReadOnly)
            {
                newPriority = 1;
            }
            status = (GenericNetworkStatus)newPriority;
            if (CachedStatus != status)
            {
                CachedStatus = status;
                NetworkStatusChanged.Dispatch(CachedStatus);
            }
        }
    }
}
