namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using Mivotor.Common.Serialization;

	/// <summary>
	/// This class provides information on the status of TaskSchedule items.
	/// </summary>
	[CmDataContract]
	public class TaskStatusErrorInfo : ICmExtensibleDataObject
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public TaskStatusErrorInfo()
		{
		}

		/// <summary>
		/// Contructor with error message
		/// </summary>
		/// <param name="errorMessage">message string</param> 
		public TaskStatusErrorInfo(string errorMessage)
		{
			// A non-empty message without a stated type counts as UnknownError; null or empty
			// means None.
			ErrorMessage = errorMessage;
			if (! string.IsNullOrEmpty(ErrorMessage))
			{
				ErrorType = TaskStatusErrorType.UnknownError;
			}
			else
			{
				ErrorType =  TaskStatusErrorType.None;
			}
		}

		/// <summary>
		/// Contructor with error message
		/// </summary>
		/// <param name="errorMessage">message string</param> 
		/// <param name="errorType">Error type</param> 
		public TaskStatusErrorInfo(string errorMessage, TaskStatusErrorType errorType)
		{
			// Replaces the adapter created by the field initializer before the type is set.
			m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<TaskStatusErrorType>();
			ErrorMessage = errorMessage;
			ErrorType = errorType;
		}

		/// <summary>
		/// Any error message to show.
		/// </summary>
		[CmDataMember()]
		public string ErrorMessage { get; set;} 


		/// <summary>
		/// Required on the wire; the enum travels through the adapter.
		/// </summary>
		[CmDataMember(MemberName = "ErrorType",
			IsRequired = true)]
		private readonly EnumSerializationAdapter<TaskStatusErrorType> m_EnumSerializationAdapterTaskStatus = new EnumSerializationAdapter<TaskStatusErrorType>();

		/// <summary>
		/// Error Type of Execution failure reason.
		/// </summary>
		public TaskStatusErrorType ErrorType
		{
			get { return m_EnumSerializationAdapterTaskStatus.Value; }
			set { m_EnumSerializationAdapterTaskStatus.Value = value; }
		}

		#region ICmExtensibelDataObject members
		/// <summary>
		/// ICmExtensibleDataObject
		/// </summary>
		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}
		#endregion
	}
}
