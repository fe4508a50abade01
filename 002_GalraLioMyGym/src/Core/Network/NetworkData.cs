/*
 * Holds the client id and profile id, stored on disk as encrypted BSON. Load reads the whole file
 * through EncryptionHelper.Decryptor into memory and then deserializes it with Newtonsoft's BSON
 * reader. It returns null when the file is missing or too short, and it logs and rethrows any
 * exception. The setters raise the dirty flag only when a value actually changes.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using GalraLio.MyGym.Core.Encryption;
using UnityEngine;
using UnityEngine.Scripting;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve]
    public class NetworkData
    {
        [JsonProperty]
        public string clientID { get; private set; }

        [JsonProperty]
        public string profileId { get; private set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so under OptIn it is never written to or
        /// read from the file.
        /// </summary>
        public bool dirty { get; private set; }

        /// <summary>
        /// This is the key size in bits. Dividing it by 8 gives the 16-byte minimum file length and
        /// the derived key length used by LocalNetworkData.
        /// </summary>
        public static readonly int encKeySize = 128;

        public NetworkData(string clientID)
        {
            this.clientID = clientID;
        }

        /// <summary>
        /// Deserialization uses this parameterless constructor and then fills the properties from
        /// the BSON data.
        /// </summary>
        [JsonConstructor]
        protected NetworkData()
        {
        }

        public void SetClientID(string clientID)
        {
            // Setting the same value again leaves dirty as it was, so only real changes mark the
            // data.
            if (this.clientID != clientID)
            {
                this.clientID = clientID;
                dirty = true;
            }
        }

        public void SetProfileId(string profileId)
        {
            if (this.profileId != profileId)
            {
                this.profileId = profileId;
                dirty = true;
            }
        }

        public static NetworkData Load(string filePath, byte[] ekBytes, JsonSerializerSettings jsonSerializerSettings)
        {
            NetworkData ret = null;
            try
            {
                Debug.Log(Application.temporaryCachePath ?? "");
                Debug.Log(Application.persistentDataPath ?? "");
                Debug.LogFormat("Network data file path: '{0}'", filePath);
                var netDataFile = new FileInfo(filePath);
                if (netDataFile.Exists)
                {
                    Debug.LogWarning("File exists!");
                    // The file must be longer than 16 bytes. A file of exactly 16 bytes is logged
                    // and skipped, and ret stays null.
                    if (netDataFile.Length > (encKeySize / 8))
                    {
                        using (var fs = File.OpenRead(filePath))
                        using (var decryptStream = EncryptionHelper.Decryptor(ekBytes, fs, encKeySize))
                        using (var ms = new MemoryStream((int)fs.Length))
                        {
                            int current;
                            // The loop copies decrypted bytes one at a time until ReadByte returns
                            // -1 at the end of the stream.
                            while ((current = decryptStream.ReadByte()) >= 0)
                            {
                                ms.WriteByte((byte)current);
                            }
                            // Writing leaves the position at the end of the stream. Without
                            // rewinding, the BSON reader would see no data.
                            ms.Seek(0, SeekOrigin.Begin);
                            // Dates are read as UTC. The false argument means the root is read as
                            // a document, not an array.
                            using (var bsonReader = new Newtonsoft.Json.Bson.BsonReader(ms, false, DateTimeKind.Utc))
                            {
                                var jsonSeriallizer = JsonSerializer.Create(jsonSerializerSettings);
                                ret = jsonSeriallizer.Deserialize<NetworkData>(bsonReader);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("Network data file '{0}' is too short, ignoring it: {1}.", filePath, netDataFile.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                // The exception is rethrown after it is logged, so the caller decides what
                // happens. LocalNetworkData turns it into false.
                throw;
            }
            return ret;
        }
    }


}
