/*
 * Returns a chunk of audit trail entries along with a chunk identifier. The private fields are the
 * serialized members, with AuditTrailEntry given as the known type of the entry list.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
	using Mivotor.Common.Serialization;

	[CmDataContract]
	public class GetAuditTrailResponse
	{
		[CmDataMember(MemberName = "AuditTrailEntries", KnownType = typeof(AuditTrailEntry))]
		private List<AuditTrailEntry> m_AuditTrailEntries;

		public IEnumerable<AuditTrailEntry> AuditTrailEntries
		{
			get
			{
				return m_AuditTrailEntries;
			}
			set
			{
				// Assigning a sequence copies it into a new list, so later changes to the caller's
				// collection do not reach the response; null stays null rather than becoming an
				// empty list.
				if (value == null)
				{
					m_AuditTrailEntries = null;
					return;
				}

				m_AuditTrailEntries = new List<AuditTrailEntry>(value);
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
