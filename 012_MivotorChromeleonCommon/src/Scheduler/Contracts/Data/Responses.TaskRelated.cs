namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System;
	using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
	using Mivotor.Common.Serialization;

	#region Download

	[CmDataContract]
	public class DownloadResponse : ICmExtensibleDataObject
	{
		#region ICmExtensibleDataObject Members

		/// <summary>
		/// Additional data that will be serialized. (Used for version roundtripping)
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }

		#endregion

		#region Properties

		// Required in the contract, so a DownloadResponse without a task identifier should fail to
		// deserialize.
		[CmDataMember(IsRequired = true)]
		public string TaskIdentifier { get; set; }

		#endregion
	}

	#endregion

	#region RemoveTask

	[CmDataContract]
	public class RemoveTaskResponse : ICmExtensibleDataObject
	{
		#region ICmExtensibleDataObject Members

		/// <summary>
		/// Additional data that will be serialized. (Used for version roundtripping)
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }

		#endregion

		#region Properties

		// Marked CmDataMember, so Removed is part of the data contract shown here.
		[CmDataMember]
		public bool Removed { get; set; }

		#endregion
	}

	#endregion

	#region TaskStatus

	[CmDataContract]
	public class TaskStatusResponse : ICmExtensibleDataObject
	{
		// The status enum goes over the wire through an adapter under the name "TaskStatus"; the
		// TaskStatus property reads and writes it.
		[CmDataMember(MemberName = "TaskStatus", IsRequired = true)]
		private readonly EnumSerializationAdapter<InstrumentsItemSubStatus> m_EnumSerializationAdapterTaskStatus;

		#region Constructors, Destructors

		// Progress and ErrorInfo are never null on a new object; ErrorInfo starts with an empty
		// message.
		public TaskStatusResponse()
		{
			m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<InstrumentsItemSubStatus>();
			Progress = new TaskProgress();
			ErrorInfo = new TaskStatusErrorInfo(String.Empty);
			XVaultUrl = null;
			OriginalUrl = null;
		}

		#endregion

		#region ICmExtensibleDataObject Members

		/// <summary>
		/// Additional data that will be serialized. (Used for version roundtripping)
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }

		#endregion

		#region Properties

		[CmDataMember]
		public string TaskIdentifier { get; set; }


		// Reads and writes the adapter field, so the adapter must exist, as set up in the
		// constructor.
		public InstrumentsItemSubStatus TaskStatus
		{
			get { return m_EnumSerializationAdapterTaskStatus.Value; }
			set { m_EnumSerializationAdapterTaskStatus.Value = value; }
		}

		[CmDataMember]
		public TaskStatusErrorInfo ErrorInfo { get; set; }

		/// <summary>The words of the task's error (those of ErrorInfo).</summary>
		public string ErrorMessage
		{
			get { return ErrorInfo == null ? null : ErrorInfo.ErrorMessage; }
			set { ErrorInfo = new TaskStatusErrorInfo(value); }
		}


		[CmDataMember]
		public TaskProgress Progress { get; set; }


		[CmDataMember]
		public Uri XVaultUrl { get; set; }


		[CmDataMember]
		public Uri OriginalUrl { get; set; }

		#endregion
	}

	#endregion

	#region Upload

	[CmDataContract]
	public class UploadResponse : ICmExtensibleDataObject
	{
		#region ICmExtensibleDataObject Members

		/// <summary>
		/// Additional data that will be serialized. (Used for version roundtripping)
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }

		#endregion

		#region Properties

		[CmDataMember(IsRequired = true)]
		public string TaskIdentifier { get; set; }

		#endregion
	}

	#endregion
}
