using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// Command for deleting a raw file.
	/// </summary>
	[CmDataContract]
	public class DeleteFileCommand
	{
		/// <summary>
		/// The file that should be deleted.
		/// </summary>
		[CmDataMember(MemberName = "WhichFile")]
		private FileIdentification m_WhichFile;

		/// <summary>
		/// Id of the copy of the file.  Empty if copying is not occuring.
		/// </summary>
		[CmDataMember(MemberName = "CopiedId")]
		private Guid m_CopiedId;

		/// <summary>
		/// A standard constructor for serializing
		/// </summary>
		private DeleteFileCommand()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.DeleteFileCommand"/> class.
		/// </summary>
		/// <param name="whichFile">The file that should be deleted.</param>
		/// <param name="copiedId">If the file has been copied, the GUID of the copy</param>
		public DeleteFileCommand(Guid copiedId, FileIdentification whichFile) : this(copiedId, whichFile, Guid.Empty) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.DeleteFileCommand"/> class.
		/// </summary>
		/// <param name="whichFile">The file that should be deleted.</param>
		/// <param name="transactionId">The transaction id for this delete operation.</param>
		public DeleteFileCommand(Guid copiedId, FileIdentification whichFile, Guid transactionId)
		{
			// Fail fast; WhichFile is what identifies the file to delete, so it must not be null.
			if (whichFile == null)
				throw new ArgumentNullException("whichFile");

			m_WhichFile = whichFile;
			// The three-argument form sets a transaction; the two-argument form passes Guid.Empty.
			m_TransactionId = transactionId;
			// Guid.Empty means no copy is involved.
			m_CopiedId = copiedId;
		}

		/// <summary>
		/// Gets the file info of the file to delete as given in the constructor.
		/// </summary>
		public FileIdentification WhichFile
		{
			get { return m_WhichFile; }
		}

		/// <summary>
		/// Gets the SignalSourceId of the copied file
		/// </summary>
		public Guid CopiedId
		{
			get { return m_CopiedId; }
		}

		/// <summary>
		/// The transaction id associated with the file operation.
		/// </summary>
		/// <remarks>Not used in the server code, and there is no sense in using it beyond the atomic command.</remarks>
		[CmDataMember(MemberName = "TransactionId")]
		private Guid m_TransactionId = Guid.Empty;

		/// <summary>
		/// Property for setting/retrieving the transaction id.
		/// </summary>
		/// <value>The transaction id.</value>
		/// <remarks>When called, it stores the transaction id in the <see cref="F:Mivotor.Chromeleon.Data.Common.RawFileService.DeleteFileCommand.m_TransactionId"/> member.</remarks>
		public Guid TransactionId
		{
			get { return m_TransactionId; }
			set { m_TransactionId = value; }
		}
	}
}
