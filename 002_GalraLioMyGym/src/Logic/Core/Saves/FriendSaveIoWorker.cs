/*
 * Reads another player's save, keyed by their profile id, and refuses every write. A key equal to
 * DemoServerId loads a bundled demo save from Resources without contacting the server. Any other
 * key is fetched through IServerApi.GetFriendsSave, and its Result is returned.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    using GalraLio.MyGym.Core.Strange;

    public class FriendSaveIoWorker : ISaveIoWorker
    {
        [Inject("Offline")]
        public ISaveIoWorker LocalWorker { get; set; }

        [Inject]
        public IServerApi ServerApi { get; set; }

        const string DemoServerId = "598dd5e2db2900148a31e5a0";

        public async Task<byte[]> Read(string key = null)
        {
            // A null key throws instead of returning null, so callers must always pass an id.
            if(key == null)
            {
                throw new Exception("Can not read friends save, pid is null");
            }

            if (key == DemoServerId)
            {
                // The demo text is re-encoded as UTF-16 bytes; a missing asset yields null rather
                // than an exception.
                TextAsset demoAsset = Resources.Load("Saves/savegame_demo") as TextAsset;
                if (demoAsset == null)
                {
                    return null;
                }

                return Encoding.Unicode.GetBytes(demoAsset.text);
            }

            var saveResult = await ServerApi.GetFriendsSave(key);
            return saveResult.Result;
        }

        public Task<bool> Write(string key, byte[] data)
        {
            throw new Exception("Saving your friends savefile is forbidden");
        }
    }
}
