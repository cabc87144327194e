using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// Result of a CreateFileCommand.
	/// </summary>
	[CmDataContract]
	public class CreateFileResult
	{
		/// <summary>
		/// The new file.
		/// </summary>
		[CmDataMember(MemberName = "NewFile")]
		private FileIdentification m_NewFile;

		/// <summary>
		/// The raw file location on the server, if created temporarily
		/// </summary>
		[CmDataMember(MemberName = "Location", IsRequired = false)]
		private String m_Location;

		/// <summary>
		/// The transaction ID, needed to identify the created transaction.
		/// </summary>
		[CmDataMember(MemberName = "TransactionId")]
		private Guid m_TransactionId = Guid.Empty;

		/// <summary>
		/// A standard constructor for serializing
		/// </summary>
		public CreateFileResult()
		{
		}

		/// <summary>
		/// Contains the new file information.
		/// </summary>
		public FileIdentification NewFile
		{
			// Null until the result is filled in; the default constructor leaves it unset.
			get { return m_NewFile; }
			set { m_NewFile = value; }
		}


		/// <summary>
		/// Contains the transaction ID.
		/// </summary>
		public Guid TransactionId
		{
			// Defaults to Guid.Empty when the server did not start a transaction.
			get { return m_TransactionId; }
			set { m_TransactionId = value; }
		}

		/// <summary>
		/// Contains the path to the file
		/// </summary>
		/// <remarks>Leave empty to indicate standard behaviour</remarks>
		public String Location
		{
			// Null or empty means the file is in its standard place; only set when the server
			// created it temporarily.
			get { return m_Location; }
			set { m_Location = value; }
		}
	}
}
