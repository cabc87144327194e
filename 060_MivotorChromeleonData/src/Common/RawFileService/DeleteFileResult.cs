using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// Result of a DeleteFileCommand.
	/// </summary>
	[CmDataContract]
	public class DeleteFileResult
	{
		/// <summary>
		/// The specific file that has been deleted.
		/// </summary>
		[CmDataMember(MemberName = "WhichFile")]
		private FileIdentification m_WhichFile;

		/// <summary>
		/// A standard constructor for serializing
		/// </summary>
		public DeleteFileResult()
		{
		}

		/// <summary>
		/// Gets the info for the file that has been deleted.
		/// </summary>
		public FileIdentification WhichFile
		{
			// Settable so the server can echo back the deleted file; null on a fresh instance.
			get { return m_WhichFile; }
			set { m_WhichFile = value; }
		}

		/// <summary>
		/// The transaction id associated with the file operation.
		/// </summary>
		/// <remarks>Not used in the server code, <see cref="DeleteFileCommand"/>.</remarks>
		[CmDataMember(MemberName = "TransactionId")]
		private Guid m_TransactionId = Guid.Empty;

		/// <summary>
		/// Property for setting/retrieving the transaction id.
		/// </summary>
		/// <value>The transaction id.</value>
		/// <remarks>When called, it stores the transaction id in the <see cref="F:Mivotor.Chromeleon.Data.Common.RawFileService.DeleteFileResult.m_TransactionId"/> member.</remarks>
		public Guid TransactionId
		{
			// Guid.Empty unless set.
			get { return m_TransactionId; }
			set { m_TransactionId = value; }
		}
	}
}
