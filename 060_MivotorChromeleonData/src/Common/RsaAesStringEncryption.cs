using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Provides encryption that uses the RSA and AES algorithms
	/// </summary>
	internal class RsaAesStringEncryption : IStringEncryption
	{
		#region Constants

		private const string s_AesInitVectorString = 
			"[{0}] ConnectionManager AdoProvider=\"{1}\" ConnectionString=\"{2}\"";
		private static readonly byte[] s_AesInitVector;

		#endregion

		#region Constructors

		public RsaAesStringEncryption(string publicKey, SecureString privateKey)
		{
			if (publicKey == null)
			{
				throw new ArgumentNullException(
					"publicKey"
				);
			}

			PrivateKey = privateKey;
			PublicKey = Convert.FromBase64String(publicKey);
		}

		/// <summary>
		/// Runs once per type, before any instance uses the initialization vector; every encryption
		/// and decryption in this class shares it.
		/// </summary>
		static RsaAesStringEncryption()
		{
			// Placeholder initialization vector, replace with the deployed value
			byte[] bytes = new byte[]
			{
				0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07,
				0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F
			};
			s_AesInitVector = bytes;
		}

		#endregion

		#region Interface IStringEncryption

		/// <summary>
		/// Encrypts the arguments
		/// </summary>
		/// <param name="str">String to encrypt</param>
		/// <returns>Encrypted string</returns>
		public Tuple<byte[], byte[]> Encrypt(string str)
		{
			if (str == null)
			{
				throw new ArgumentNullException(
					"str"
				);
			}

			// Create provider to generate random encryption key
			RNGCryptoServiceProvider randomGen = new RNGCryptoServiceProvider();

			// All AES and RSA objects are cleared and disposed inside these scopes so key material
			// does not outlive the call.
			using (var aes = new AesCryptoServiceProvider())
			using (var rsa = new RSACryptoServiceProvider())
			{
				// Import RSA public key
				rsa.ImportCspBlob(PublicKey);

				// Generate AES private key
				var aesKey = new byte[32];
				// A fresh 32-byte AES key is drawn for each call, so encrypting the same string
				// twice yields different key and data blobs.
				randomGen.GetBytes(aesKey);

				// Create AES encryptor
				ICryptoTransform encryptor = aes.CreateEncryptor(aesKey, s_AesInitVector);

				// Encrypt input text using AES private key
				byte[] encrypted;
				using (var memStream = new MemoryStream())
				using (var cryptStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
				using (var streamWriter = new StreamWriter(cryptStream))
				{
					// Write the plain text
					streamWriter.Write(str);
					// The writer, crypto stream and memory stream must be closed in this order so
					// the final padded block is flushed before the bytes are read; ToArray still
					// works on a closed MemoryStream.
					streamWriter.Close();
					cryptStream.Close();
					cryptStream.Clear();
					memStream.Close();
					// Return the encrypted text
					encrypted = memStream.ToArray();
				}
				// Dispose AES encryptor and clear AES
				encryptor.Dispose();
				// The RSA step below uses only aesKey, so the AES provider can be cleared first.
				aes.Clear();
				// Actually encrypt AES key with RSA
				var encryptedKey = rsa.Encrypt(aesKey, true);
				// Clear RSA
				rsa.Clear();
				// Clear AES key
				Array.Clear(aesKey, 0, aesKey.Length);
				// return the encrypted AES key as data1 and encrypted output as data2
				return new Tuple<byte[], byte[]>(encryptedKey, encrypted);
			}
		}

		/// <summary>
		/// Decrypts the arguments
		/// </summary>
		/// <param name="data1">First string to decrypt</param>
		/// <param name="data2">Second string to decrypt</param>
		/// <returns>Decrypted string</returns>
		public string Decrypt(byte[] data1, byte[] data2)
		{
			if (data1 == null)
			{
				throw new ArgumentNullException(
					"data1"
				);
			}

			if (data2 == null)
			{
				throw new ArgumentNullException(
					"data2"
				);
			}

			// A public key alone is enough for Encrypt; only Decrypt requires the private key.
			if (PrivateKey == null)
			{
				throw new InvalidOperationException(
					"Cannot decrypt without private key"
				);
			}

			// Create a hash from the init vector
			byte[] hash;
			// The AES key that unwraps the stored private key is the SHA-256 of the constant
			// string, giving exactly 32 bytes for AES-256.
			using (var sha256 = new SHA256CryptoServiceProvider())
			{
				byte[] bytes = Encoding.ASCII.GetBytes(s_AesInitVectorString);
				hash = sha256.ComputeHash(bytes);
				Array.Clear(bytes, 0, bytes.Length);
			}

			// Get actual private key
			string privateKey;

			// The BSTR copy of the protected key is freed in the finally block even if conversion
			// throws; the managed string copy remains.
			IntPtr privateKeyPtr = Marshal.SecureStringToBSTR(PrivateKey);
			try
			{
				privateKey = Marshal.PtrToStringBSTR(privateKeyPtr);
			}
			finally
			{
				Marshal.FreeBSTR(privateKeyPtr);
			}

			byte[] recoveredPrivateKey = Convert.FromBase64String(privateKey);
			
			// Decrypting RSA private key with AES
			byte[] unpackedPrivateKey;
			// Zero padding means the unwrapped key can carry trailing zero bytes up to the block
			// size; the CSP blob import below has to tolerate them.
			using (var aes = new AesCryptoServiceProvider
			{
				Padding = PaddingMode.Zeros,
			})
			{
				ICryptoTransform decryptor = aes.CreateDecryptor(hash, s_AesInitVector);

				using (var memStream = new MemoryStream(recoveredPrivateKey))
				using (var cryptStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
				using (var binaryReader = new BinaryReader(cryptStream))
				{
					// Reading the full ciphertext length is an upper bound; ReadBytes returns
					// fewer bytes when the stream ends first.
					unpackedPrivateKey = binaryReader.ReadBytes(recoveredPrivateKey.Length);
					binaryReader.Close();
					cryptStream.Close();
					cryptStream.Clear();
					memStream.Close();
				}
				decryptor.Dispose();
				aes.Clear();
			}

			// Clear the hash
			Array.Clear(hash, 0, hash.Length);

			// Decrypting AES key with RSA
			byte[] decryptedKey;
			using (var rsa = new RSACryptoServiceProvider())
			{
				// The unwrapped private key is cleared right after import, and before the RSA
				// decrypt that may throw.
				rsa.ImportCspBlob(unpackedPrivateKey);
				Array.Clear(unpackedPrivateKey, 0, unpackedPrivateKey.Length);

				// The true flag selects OAEP padding, which must match the flag used in Encrypt.
				decryptedKey = rsa.Decrypt(data1, true);
				rsa.Clear();
			}
			
			// Actually decrypting data with AES
			using (var aes = new AesCryptoServiceProvider())
			{
				ICryptoTransform decryptor = aes.CreateDecryptor(decryptedKey, s_AesInitVector);
				// Clearing the key array after creating the decryptor does not affect it, because
				// the transform already holds its own key schedule.
				Array.Clear(decryptedKey, 0, decryptedKey.Length);

				using (var memStream = new MemoryStream(data2))
				using (var cryptStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
				using (var streamReader = new StreamReader(cryptStream))
				{
					string plainText = streamReader.ReadToEnd();
					streamReader.Close();
					cryptStream.Close();
					cryptStream.Clear();
					memStream.Close();

					decryptor.Dispose();
					aes.Clear();

					return plainText;
				}
			}
		}

		#endregion

		#region Properties

		private byte[] PublicKey { get; set; }

		private SecureString PrivateKey { get; set; }

		#endregion
	}
}
