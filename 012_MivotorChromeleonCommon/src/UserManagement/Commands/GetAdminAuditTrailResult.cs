/*
 * Carries audit trail records back from the module, grouped by slot, together with paging details
 * and a server-set time limit. A single int serves both as the handle for fetching more and, when
 * nonzero, as the HasMoreRecords flag. The convenience methods go through the Records getter
 * rather than the field, so they work even when the collection was never set or arrived null after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using ProtoBuf;
using log4net;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	public class GetAdminAuditTrailResult : CmUserResultBase
	{

		/// <summary>
		/// OverwriteList tells protobuf-net to replace, not append to, an existing collection on
		/// deserialization.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		private AdminAuditTrailRecords m_Records;
		[ProtoMember(2)]
		private int m_HasMoreRecords;
		[ProtoMember(3)]
		private bool m_LocalAuditTrail;
		[ProtoMember(4)]
		private int m_RemainingRecordCount;
		[ProtoMember(5)]
		private DateTimeOffset? m_TimeRangeLimitedByServer;

		public GetAdminAuditTrailResult()
		{
		}

		public AdminAuditTrailRecords Records
		{
			get
			{
				if (m_Records == null)
				{
					m_Records = new AdminAuditTrailRecords();
				}
				return m_Records;
			}
			set
			{
				// Wraps the value in a new AdminAuditTrailRecords instead of storing the caller's
				// instance; null resets the field so the getter recreates an empty one.
				m_Records = value == null ? null : new AdminAuditTrailRecords(value);
			}
		}


		public bool HasMoreRecords
		{
			// For example, a MoreRecordsHandle of 7 reads as true and 0 as false.
			get { return m_HasMoreRecords!=0; }
		}


		public int MoreRecordsHandle
		{
			get { return m_HasMoreRecords; }
			set { m_HasMoreRecords = value; }
		}

		public bool LocalAuditTrail
		{
			get { return m_LocalAuditTrail; }
			set { m_LocalAuditTrail = value; }
		}


		public int RemainingRecordCount
		{
			get { return m_RemainingRecordCount; }
			set { m_RemainingRecordCount = value; }
		}


		public DateTimeOffset? TimeRangeLimitedByServer
		{
			get { return m_TimeRangeLimitedByServer; }
			set { m_TimeRangeLimitedByServer = value; }
		}


		// Convenience methods:
		public void AddRecords(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
		{
			Records.Add(slot, records);
		}


		public void AddRecord(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
		{
			Records.Add(slot, record);
		}


		public void SetRecords(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
		{
			// Unlike AddRecords, this removes whatever the slot holds before adding the new
			// records.
			Records.Remove(slot);
			Records.Add(slot, records);
		}


		public IEnumerable<AdminAuditTrailRecord> FindRecords(AdminAuditTrailSlot slot)
		{
			return Records.FindRecordsOfSlot(slot);
		}


		public IEnumerable<AdminAuditTrailRecord> GetAllRecords()
		{
			return Records.GetAllRecords();
		}
	}
}
