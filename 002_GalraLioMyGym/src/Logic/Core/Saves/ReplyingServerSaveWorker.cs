using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// The player's save on the game server (the client id is the key). Writes are queued and
    /// uploaded at most once per saveGameUploadRate seconds, only the newest one; a save the
    /// server could not be reached for is sent again after saveGameUploadRateAfterFailure.
    /// </summary>
    public class ReplyingServerSaveWorker : ISaveIoWorker
    {
        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        [Inject]
        public NetworkSettings NetworkSettings { get; set; }

        private readonly object sync = new object();
        private byte[] pending;
        private bool uploading;
        private DateTime nextUpload = DateTime.MinValue;

        /// <summary>
        /// Null when the server has no save for this client or cannot be reached.
        /// </summary>
        public async Task<byte[]> Read(string key = null)
        {
            var response = await NetworkCore.SendAsync(new GetProfileRequest());
            if (!response.IsOk)
            {
                GalraLio.Debug.Log($"No server save: {response.GenericStatus}, {response.Status}");
                return null;
            }
            return Convert.FromBase64String(response.Result.save);
        }

        /// <summary>
        /// True once the save is queued for upload.
        /// </summary>
        public Task<bool> Write(string key, byte[] data)
        {
            lock (sync)
            {
                pending = data;
                if (!uploading)
                {
                    uploading = true;
                    Upload();
                }
            }
            return Task.FromResult(true);
        }

        private async void Upload()
        {
            var settings = NetworkSettings.Data;
            var wait = Math.Max(settings.saveUploadJobStartupDelay, (nextUpload - DateTime.UtcNow).TotalSeconds);
            while (true)
            {
                await Task.Delay(TimeSpan.FromSeconds(wait));
                byte[] data;
                lock (sync)
                {
                    data = pending;
                    pending = null;
                    if (data == null)
                    {
                        uploading = false;
                        return;
                    }
                }

                var response = await NetworkCore.SendAsync(new PostProfileRequest(Convert.ToBase64String(data)));
                // Only a save the server never got is sent again; one it refused is dropped.
                var unreached = response.GenericStatus != GenericNetworkStatus.OK;
                if (!response.IsOk)
                {
                    GalraLio.Debug.LogWarning($"Save upload failed: {response.GenericStatus}, {response.Status}");
                }
                lock (sync)
                {
                    if (unreached && pending == null)
                    {
                        pending = data;
                    }
                }
                wait = unreached ? settings.saveGameUploadRateAfterFailure : settings.saveGameUploadRate;
                nextUpload = DateTime.UtcNow.AddSeconds(wait);
            }
        }
    }
}
