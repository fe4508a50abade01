using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Core.Encryption;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.Core.Saves.Packers
{
    /// <summary>
    /// The stored save: the JSON as UTF-8, gzipped, then AES-256-CBC encrypted (IV first) with a
    /// key derived from this build's passphrase and the salt K.sgs. Unpack also takes a save kept
    /// as plain UTF-16 JSON text, as the bundled demo save is.
    /// </summary>
    public class SavePacker : ISavePacker
    {
        private const int KeySize = 256;
        private const string Passphrase = "MyGym.SavePacker";
        private static readonly Lazy<byte[]> key = new Lazy<byte[]>(() =>
            EncryptionHelper.GK(Encoding.UTF8.GetBytes(Passphrase), K.sgs, KeySize / 8));

        public byte[] Pack(JObject json)
        {
            var text = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            using (var output = new MemoryStream())
            {
                using (var encryptor = EncryptionHelper.Encryptor(key.Value, output, KeySize))
                using (var zip = new GZipStream(encryptor, CompressionLevel.Optimal))
                {
                    zip.Write(text, 0, text.Length);
                }
                return output.ToArray();
            }
        }

        public JObject Unpack(byte[] data)
        {
            // An encrypted save may start with these bytes too (its IV is random); it then fails
            // to parse as text and is decrypted below.
            if (IsPlainText(data))
            {
                try
                {
                    return JObject.Parse(Encoding.Unicode.GetString(data).TrimStart('\uFEFF'));
                }
                catch (JsonReaderException)
                {
                }
            }

            using (var input = new MemoryStream(data))
            using (var decryptor = EncryptionHelper.Decryptor(key.Value, input, KeySize))
            using (var zip = new GZipStream(decryptor, CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// UTF-16 text starting with '{' or with its byte order mark.
        /// </summary>
        private static bool IsPlainText(byte[] data)
        {
            return data.Length >= 2 && ((data[0] == '{' && data[1] == 0) || (data[0] == 0xFF && data[1] == 0xFE));
        }
    }
}
