namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System.Collections.Generic;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// DiagnosticTaskResult represents the result of a diagnostic test that is scheduled.
	/// </summary>
	[CmDataContract]
	public class DiagnosticTaskResult : ICmExtensibleDataObject, ICmSerializable ,System.ICloneable
	{
		#region Members
		/// <summary>
		/// The wire name is ExecutionStatus while the property is TestExecuted; changing the name
		/// breaks existing payloads.
		/// </summary>
		[CmDataMember(
			MemberName = "ExecutionStatus",
			IsRequired = false
			)]
		private bool m_TestExecuted;

		/// <summary>
		/// May be null; nothing here creates an empty list.
		/// </summary>
		[CmDataMember(MemberName = "DiagnosticReadyCheckResultItemList",
			IsRequired = false)]
		private List<DiagnosticReadyCheckResultItem> m_ReadyCheckErrors;
		#endregion

		#region Constructor

        /// <summary>
        /// DiagnosticTaskResult constructor
        /// </summary>
        /// <param name="testExecuted">Test executed if true else false</param>
        /// <param name="readyCheckErrors">Readycheck error</param>
		public DiagnosticTaskResult(bool testExecuted, List<DiagnosticReadyCheckResultItem> readyCheckErrors)
			:this()
		{
			// The list is stored as given, not copied.
			m_TestExecuted = testExecuted;
			m_ReadyCheckErrors = readyCheckErrors;
		}

        /// <summary>
        /// Diagnostic Task Result constructor
        /// </summary>
		public DiagnosticTaskResult() 
		{
		}
		#endregion


		/// <summary>
		/// Returns whether the Diagnostic Test was executed regardless of the execution status.
		/// </summary>
		public bool TestExecuted
		{
			get { return m_TestExecuted; }
			set{ m_TestExecuted = value; }
		}

		/// <summary>
		/// The Diagnostic Task ReadyCheck Result to be updated to show after the tests checked the readycheck.
		/// </summary>
		public List<DiagnosticReadyCheckResultItem> ReadyCheckErrors
		{
			get { return m_ReadyCheckErrors; }
			set { m_ReadyCheckErrors = value; }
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

		#region ICmSerialization members
		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void WriteTo(ICmSerializationTarget target)
		{
		}

		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
		}

		
		#region ICloneable Members

		/// <summary>
		/// Creates a copy that shares the ready check error list.
		/// </summary>
		/// <returns>Cloned object</returns>
		public object Clone()
		{
			// The new result shares the same ready check error list, so changes to it show in
			// both.
			return new DiagnosticTaskResult(this.m_TestExecuted, this.m_ReadyCheckErrors);
		}

		#endregion
		#endregion
	}
}
