namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// A Response containing the list of DiagnosticTaskInfos as a result of GetDiagnosticTasks call.
	/// </summary>
	[CmDataContract(
		 KnownTypes = "GetKnownTypes"
		 )]
	public class DiagnosticTaskResponse : ICmExtensibleDataObject
	{
		#region Members
		/// <summary>
		/// Starts as an empty list so a fresh response never hands out null; the setter accepts
		/// null.
		/// </summary>
		private List<DiagnosticTaskInfo> m_DiagnosticTaskInfos = new List<DiagnosticTaskInfo>();

		#endregion

		#region Constructor
		/// <summary>
		/// public constructor for serialization
		/// </summary>
		public DiagnosticTaskResponse()
		{
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Indicates if the operation succeeded. True if succeeded, else false
		/// </summary>
		[CmDataMember(	IsRequired = true)]
		public bool Succeeded
		{
			// Required on the wire, so a response without this flag fails deserialization.
			get; set;
		}

		/// <summary>
		/// The List of DiagnosticTaskInfo
		/// </summary>
		[CmDataMember(
			MemberName = "DiagnosticTaskInfo",
			IsRequired = true,
			SerializeUnknownTypeAs = typeof(DiagnosticTaskInfo)
			)]
		public List<DiagnosticTaskInfo> DiagnosticTaskInfo
		{
			// Returned by reference; callers add to the list directly.
			get { return m_DiagnosticTaskInfos; }
			set { m_DiagnosticTaskInfos = value; }
		}
	
		#endregion

		#region ICmExtensibleDataObject members

		/// <summary>
		/// ICmExtensibleDataObject
		/// </summary>
		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}
		#endregion

	
		/// <summary>
		/// Returns all type that can possibly be serialized by DataContractSerializer.
		/// </summary>
		/// <returns>A list of System.Type</returns>
		private static IEnumerable<System.Type> GetKnownTypes()
		{
			// Lets DiagnosticTaskInfo appear inside the list when the serializer resolves
			// polymorphic items.
			return new List<System.Type> 
				{
					typeof(DiagnosticTaskInfo)
				};
		}
	}
}
