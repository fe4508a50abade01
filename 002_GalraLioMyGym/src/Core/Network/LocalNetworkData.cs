/*
 * Reads key bytes from a Unity resource, turns them into a decryption key and uses that key to
 * read the on-disk network data file. The client and profile ids from that file are copied into
 * LocallySavedData. Init runs through PostConstruct and must finish before
 * TryConvertFromNetworkData. If the resource is missing or too short, the key stays null and is
 * passed to NetworkData.Load as null.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Encryption;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network
{
    public class LocalNetworkData
    {


        [Inject]
        public JsonSerializerSettings JsonSerializerSettings { get; set; }

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        private byte[] ekBytes;

        [PostConstruct]
        public void Init()
        {
            var resourceDataFileName = "Keys/net_data";
            ekBytes = EkBytes(resourceDataFileName);
            if (ekBytes != null)
            {
                // The requested key length is NetworkData.encKeySize / 8, which is 128 / 8 = 16
                // bytes.
                ekBytes = EncryptionHelper.GK(ekBytes, K.cids, NetworkData.encKeySize / 8);
            }
        }

        public bool TryConvertFromNetworkData()
        {
            try
            {
                var netData = NetworkData.Load(FileSystem.ResourcePaths.Network.networkDataFullPath, ekBytes, JsonSerializerSettings);
                // Load returns null when the file does not exist or is no longer than 16 bytes.
                if (netData == null)
                {
                    return false;
                }
                // The client id is set before the profile id.
                LocallySavedData.InitWithClientId(netData.clientID);
                LocallySavedData.SetProfileId(netData.profileId);
                return true;
            }
            catch (Exception ex)
            {
                // Load logs and rethrows its own failures, so every error here, whether from the
                // file, the decryption or the JSON, becomes a false result.
                Debug.LogError(ex);
                return false;
            }
        }

        private static byte[] EkBytes(string resourceFileName)
        {
            var encKeyTextAsset = Resources.Load(resourceFileName) as TextAsset;
            // A missing asset, or one with fewer than 8 bytes, gives null. For example, a 5-byte
            // asset yields null and a 16-byte asset is returned whole.
            return encKeyTextAsset == null ? null : (encKeyTextAsset.bytes != null && encKeyTextAsset.bytes.Length >= 8 ? encKeyTextAsset.bytes : null);
        }
    }
}
