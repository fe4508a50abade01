/*
 * Wraps a stream in AES-CBC encryption or decryption with PKCS7 padding, and derives key bytes
 * with PBKDF2. Encryptor writes a fresh random 16-byte IV to the start of the stream before
 * returning the encrypting stream. Decryptor reads those 16 bytes back first, so both sides must
 * use the same key and key size.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace GalraLio.MyGym.Core.Encryption
{
	public static class EncryptionHelper
	{
		public static CryptoStream Encryptor(byte[] key, Stream stream, int keySize)
		{
			var aes = new AesManaged()
			{
				BlockSize = 128,
				KeySize = keySize,
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7
			};

			aes.GenerateIV();
			aes.Key = key;

			// Write the initialization vector to the stream
			stream.Write(aes.IV, 0, aes.IV.Length);
			stream.Flush();

			// Disposing the returned CryptoStream writes the final padded block.
			return new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write);
		}


		public static CryptoStream Decryptor(byte[] key, Stream stream, int keySize)
		{
			var aes = new AesManaged()
			{
				BlockSize = 128,
				KeySize = keySize,
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7
			};

			// Read the initialization vector from the stream
			var iv = new byte[aes.BlockSize / 8];
			stream.Read(iv, 0, iv.Length);

			aes.IV = iv;
			aes.Key = key;

			return new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read);
		}

		/// <summary>
		/// PBKDF2 with 1000 iterations returns sizeBytes bytes, for example 32 bytes for a 256-bit
		/// key.
		/// </summary>
		public static byte[] GK(byte[] keyData, byte[] saltData, int sizeBytes)
		{
			Rfc2898DeriveBytes keyDeriver =
				new Rfc2898DeriveBytes(keyData, saltData, 1000);
			return keyDeriver.GetBytes(sizeBytes);
		}
	}
}
