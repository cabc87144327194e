/*
 * Stores a LogonUserData instance as an AES-encrypted XML file in the temp folder and reads it
 * back. CreateFile turns the data into an XML string through PersistUnencryptedData, encrypts it
 * with the shared static m_Key and m_IV, and returns the new file's path. ReadFile decrypts a file
 * at a given path with the same two fields and passes the XML back to PersistUnencryptedData for
 * deserialization. Files written by CreateFile can only be read here while both methods use the
 * same key and IV.
 */
namespace Mivotor.Chromeleon.Common
{
	using System.IO;
	using System.Security.Cryptography;
	using SD = System.Diagnostics;

	using Mivotor.Chromeleon.Common.UserManagement.Logon;

	/// <summary>
	/// This class serializes and deserializes an instance of LogonData
	/// using xml.
	/// </summary>
	/// <remarks>
	/// NOTE: This class uses encryption (rijndael)
	/// </remarks>
	public class PersistEcryptedUserData : IPersistUserData
	{
		// Placeholder value.
		private static readonly byte[] m_Key = new byte[32];

		// Placeholder value.
		private static readonly byte[] m_IV = new byte[16];

		/// <summary>
		/// Creates a file containing LogonUserData in the temporary folder.
		/// </summary>
		/// <param name="userData">Instance containing LogonUserData to serialize.</param>
		/// <returns>File path to the new file.</returns>
		/// <remarks>
		/// NOTE: This method uses encryption (rijndael)
		/// </remarks>
		public string CreateFile(LogonUserData userData)
		{
			// The XML is built before any file is created, so a serialization failure leaves no
			// temp file behind.
			string dataToSerialize = PersistUnencryptedData.SerializeUserData(userData);
			// GetTempFileName creates an empty file with a unique name and returns its path;
			// FileMode.Create below then overwrites it.
			string filename = System.IO.Path.GetTempFileName();
			using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
			{
				//Create an encryptor to perform the stream transform.
				using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(m_Key, m_IV))
				{
					//Create the streams used for encryption.
					using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
					{
						using (CryptoStream csEncrypt = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write))
						{
							// Disposing the writer and then the CryptoStream flushes the text and
							// writes the final padded block, so the file is complete only once
							// these using blocks exit.
							using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
							{
								//Write all data to the stream.
								swEncrypt.Write(dataToSerialize);
							}
						}
					}
				}
			}
			// Nothing here deletes the file; ReadFile removes it when deleteAtEnd is true.
			return filename;
		}

		/// <summary>
		/// Reads the file containing LogonUserData and returns an instance of this class.
		/// </summary>
		/// <param name="fullPath">File path to the file containing LogonUserData</param>
		/// <param name="deleteAtEnd">True: delete the file at end.</param>
		/// <returns>Instance of LogonUserData contained in the file.</returns>
		public LogonUserData ReadFile(string fullPath, bool deleteAtEnd)
		{
			LogonUserData result;
			using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
			{
				// The decryptor must use the same key and IV as CreateFile for the XML to come
				// back intact.
				using (System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(m_Key, m_IV))
				{
					//Read from the streams. 
					using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
					{
						using (CryptoStream csEncrypt = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read))
						{
							using (StreamReader srEncrypt = new StreamReader(csEncrypt))
							{
								// The whole decrypted text is read into memory before it is
								// parsed.
								string xml = srEncrypt.ReadToEnd();
								result = PersistUnencryptedData.DeserializeXml(xml);
							}
						}
					}
				}
			}
			//delete file if asked
			if (deleteAtEnd && File.Exists(fullPath))
			{
				// Paths containing "edited" are never deleted, even when deleteAtEnd is true. The
				// match is case-sensitive and applies anywhere in the path, including folder
				// names.
				if (!fullPath.Contains("edited"))
					File.Delete(fullPath);
			}
			return result;
		}
	}
}
