using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// Command for creating a raw file.
	/// </summary>
	[CmDataContract]
	public class CreateFileCommand
	{
		#region Class Members

		/// <summary>
		/// The datasource where the raw file should be created.
		/// </summary>
		[CmDataMember(MemberName = "Datasource")]
		private string m_Datasource;

		/// <summary>
		/// If this flag is <c>true</c>, the files will only be reserved but not initialized with the given file header
		/// data. That means, the caller is responsible to write the file header data.
		/// </summary>
		[CmDataMember(MemberName = "ReserveOnly", IsRequired = false)]
		private bool m_ReserveOnly = false;

		/// <summary>
		/// The transaction ID associated with the raw file operation.
		/// </summary>
		/// <remarks>Not used in the server code, and there is no sense in using it beyond the atomic command.</remarks>
		[CmDataMember(MemberName = "TransactionId")]
		private Guid m_TransactionId = Guid.Empty;

		/// <summary>
		/// The type of the raw file to create.
		/// </summary>
		/// <remarks>Not used in the server code</remarks>
		[CmDataMember(MemberName = "FileType")]
		private EnumSerializationAdapter<FileIdentification.FileType> m_Type = new EnumSerializationAdapter<FileIdentification.FileType>();

		/// <summary>
		/// Extended file type of the raw file to create. 
		/// </summary>
		[CmDataMember(MemberName = "FileTypeEx")]
		private EnumSerializationAdapter<FileIdentification.FileTypeEx> m_TypeEx = new EnumSerializationAdapter<FileIdentification.FileTypeEx>();

		/// <summary>
		/// FileId of copied file.  Supplied during the copy so that the server can combine
		/// the create and copy into a transaction. 
		/// </summary>
		[CmDataMember(MemberName = "CopiedId")]
		private Guid m_copiedId = Guid.Empty;

		#endregion

		#region Class Constructors
		/// <summary>
		/// A standard constructor for serializing
		/// </summary>
		private CreateFileCommand()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.CreateFileCommand"/> class.
		/// </summary>
		/// <param name="datasource">The name of the datasource where the new file is to be created.</param>
		/// <param name="transactionId">The transaction id.</param>
		public CreateFileCommand(string datasource, Guid transactionId, FileIdentification.FileType fileType,
			FileIdentification.FileTypeEx fileTypeEx)
		{
			// m_Type and m_TypeEx are created by their field initializers, so setting Value here
			// cannot hit a null. The fields are also initialized when the serializer uses the
			// private constructor.
			m_Datasource = datasource;
			m_TransactionId = transactionId;
			m_Type.Value = fileType;
			m_TypeEx.Value = fileTypeEx;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="T:Mivotor.Chromeleon.Data.Common.RawFileService.CreateFileCommand"/> class.
		/// </summary>
		/// <param name="datasource">The datasource.</param>
		/// <param name="transactionId">The transaction id.</param>
		/// <param name="fileType">Type of the file.</param>
		/// <param name="fileTypeEx">The file type ex.</param>
		/// <param name="copiedId">The copied id</param>
		public CreateFileCommand(string datasource, Guid transactionId, FileIdentification.FileType fileType,
			FileIdentification.FileTypeEx fileTypeEx, Guid copiedId)
		{
			// Same as the four-argument constructor plus copiedId; a Guid.Empty copiedId leaves
			// the create without a copy step.
			m_Datasource = datasource;
			m_TransactionId = transactionId;
			m_Type.Value = fileType;
			m_TypeEx.Value = fileTypeEx;
			m_copiedId = copiedId;
		}
		#endregion

		#region Class Properties
		/// <summary>
		/// Gets the datasource of the file to create
		/// </summary>

		public string Datasource
		{
			get { return m_Datasource; }
		}

		/// <summary>
		/// Gets the file type of the file to create
		/// </summary>
		/// <remarks>Value is never used on the server side</remarks>

		public FileIdentification.FileType FileType
		{
			// Returns whatever was serialized; nothing checks it against TypeEx.
			get { return m_Type.Value; }
		}

		/// <summary>
		/// Gets the extended file type of the file to create
		/// </summary>

		public FileIdentification.FileTypeEx TypeEx
		{
			get { return m_TypeEx.Value; }
		}

		/// <summary>
		/// Property for setting/retrieving the transaction id.
		/// </summary>
		/// <value>The transaction id.</value>
		/// <remarks>When called, it stores the transaction id in the <see cref="F:Mivotor.Chromeleon.Data.Common.RawFileService.CreateFileCommand.m_TransactionId"/> member.</remarks>
		public Guid TransactionId
		{
			get { return m_TransactionId; }
			set { m_TransactionId = value; }
		}
		/// <summary>
		/// Defaults to false, and its data member is marked not required, so messages without it
		/// deserialize as a normal initialized create.
		/// </summary>
		public bool ReserveOnly
		{
			get { return m_ReserveOnly; }
			set { m_ReserveOnly = value; }
		}

		/// <summary>
		/// Guid of the file that should be copied. The server will check that the file exists and is compatible.
		/// Set if valid, Guid.Empty if it is not.  This will cause the server to ignore the copy step.
		/// </summary>
		public Guid CopiedId
		{
			// Guid.Empty means no copy. Any other value asks the server to combine the copy into
			// the create.
			get { return m_copiedId; }
			set { m_copiedId = value; }
		}
		#endregion
	}
}
