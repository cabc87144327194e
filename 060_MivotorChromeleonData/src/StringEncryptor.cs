/*
 * Encrypts a string with a fresh random 16-byte AES key, then encrypts that key with RSA using
 * OAEP padding and the public key blob given at construction. It returns one Base64 string holding
 * a masked header, the encrypted key and the ciphertext. The encryption kind, init vector and
 * header key come from the constructor and are the same for every call. The AES key and the
 * four-byte header mask are drawn anew each time. The plaintext AES key is zeroed once it has been
 * encrypted.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Mivotor.Chromeleon.Data
{
	internal class StringEncryptor
	{
		private readonly ConnectionStringEncryption m_Encryption;
		private readonly byte[] m_PublicRsaParameters;
		private readonly byte[] m_AesInitVector;
		private readonly long m_HeaderKey;

		public StringEncryptor(ConnectionStringEncryption encryption, byte[] publicRsaParameters, byte[] aesInitVector, long headerKey)
		{
			if (publicRsaParameters == null)
				throw new ArgumentNullException("publicRsaParameters");
			if (aesInitVector == null)
				throw new ArgumentNullException("aesInitVector");

			m_Encryption = encryption;
			m_HeaderKey = headerKey;
			m_AesInitVector = aesInitVector;
			m_PublicRsaParameters = publicRsaParameters;
		}

		public string EncryptString(string str)
		{
			RNGCryptoServiceProvider randomProvider = new RNGCryptoServiceProvider();

			AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
			RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
			rsaProvider.ImportCspBlob(m_PublicRsaParameters);

			// Generate random key for data encryption by AES; the key itself is encrypted by RSA.
			byte[] key = new byte[16];
			randomProvider.GetBytes(key);

			// generate random bytes for random encryption header key.
			byte[] randomHeaderOfarray = new byte[4];
			randomProvider.GetBytes(randomHeaderOfarray);

			// Assembles the four random bytes in little-endian order, so bytes 01 00 00 00 give 1.
			int encryptionRandomPartOfHeaderKey = (randomHeaderOfarray[3] << 24) + (randomHeaderOfarray[2] << 16) + (randomHeaderOfarray[1] << 8) + randomHeaderOfarray[0];

			// The random value masks the low and high 32-bit halves of the header key separately,
			// so both masked fields below differ from call to call.
			int encryptionHeaderKey1 = encryptionRandomPartOfHeaderKey ^ (int)(m_HeaderKey & 0xFFFFFFFF);
			int encryptionHeaderKey2 = encryptionRandomPartOfHeaderKey ^ (int)(m_HeaderKey >> 32);


			// create encryptor for random key; using AES
			ICryptoTransform encryptor1 = aesProvider.CreateEncryptor(key, m_AesInitVector);
			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor1, CryptoStreamMode.Write);

			StreamWriter swEncrypt = new StreamWriter(csEncrypt);
			swEncrypt.Write(str);
			swEncrypt.Close();
			csEncrypt.Close();
			csEncrypt.Clear();

			msEncrypt.Close();

			// Closing the crypto stream writes the final padded block, so the ciphertext is read
			// only afterwards; MemoryStream.ToArray still works after Close.
			byte[] dataEncrypted = msEncrypt.ToArray();

			encryptor1.Dispose();
			aesProvider.Clear();

			// rsa encryption of random key
			byte[] keyEncrypted = rsaProvider.Encrypt(key, true);
			rsaProvider.Clear();

			Array.Clear(key, 0, key.Length);


			// write to memory stream
			MemoryStream msOut = new MemoryStream();
			BinaryWriter bwOut = new BinaryWriter(msOut);

			// Output layout: the plain random mask, the encryption kind XOR the first key, the
			// encrypted-key length XOR the second key, the encrypted key, then the ciphertext. XOR
			// with the same keys restores the two masked ints.
			bwOut.Write(encryptionRandomPartOfHeaderKey);
			bwOut.Write((int)m_Encryption ^ encryptionHeaderKey1);
			bwOut.Write(keyEncrypted.Length ^ encryptionHeaderKey2);
			bwOut.Write(keyEncrypted);
			bwOut.Write(dataEncrypted);
			bwOut.Close();
			msOut.Close();

			byte[] data = msOut.ToArray();

			// convert to base64
			string encryptedData = Convert.ToBase64String(data);
			return encryptedData;

		}
	}
}
