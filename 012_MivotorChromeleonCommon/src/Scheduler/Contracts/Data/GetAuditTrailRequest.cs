/*
 * Carries an audit trail query: a filter and a chunk identifier. Both go through serialization by
 * their private fields, named Filter and ChunkIdentifier, and the properties only read and write
 * those fields.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
	using Mivotor.Common.Serialization;

	[CmDataContract]
	public class GetAuditTrailRequest
	{
		[CmDataMember(MemberName = "Filter")]
		private AuditTrailFilter m_Filter;
		
		public AuditTrailFilter Filter { 
			get
			{
				return m_Filter; 
			}
			set
			{
				m_Filter = value;
			}
		}

		[CmDataMember(MemberName = "ChunkIdentifier")]
		private string m_ChunkIdentifier;

		public string ChunkIdentifier 
		{ 
			get
			{
				return m_ChunkIdentifier; 
			}
			set
			{
				m_ChunkIdentifier = value;
			}
		}
	}
}
