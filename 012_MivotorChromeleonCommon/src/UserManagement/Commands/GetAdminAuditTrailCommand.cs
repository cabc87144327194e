/*
 * Builds a serializable request for admin audit trail records, which a user management module
 * answers through ExecuteOnModule. Callers set filters per slot, a continuation handle, a
 * local-trail flag and a size limit, and protobuf-net carries just these four tagged fields.
 * Because construction is skipped on deserialization, the filter map can arrive null, so its
 * getter creates it lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;
using ProtoBuf;
using log4net;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	public class GetAdminAuditTrailCommand : CmUserCommandBase
	{
		/// <summary>
		/// OverwriteList makes protobuf-net replace the map on deserialization instead of merging
		/// into one already present.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		private Dictionary<AdminAuditTrailSlot, AdminAuditTrailFilter> m_Filters;
		[ProtoMember(2)]
		private int m_MoreRecordsHandle;
		[ProtoMember(3)]
		private bool m_LocalAdminTrail;
		[ProtoMember(4)]
		private int m_LimitReturnDataSize;

		public GetAdminAuditTrailCommand()
		{
		}


		public IDictionary<AdminAuditTrailSlot, AdminAuditTrailFilter> Filters
		{
			get
			{
				if (m_Filters == null)
				{
					m_Filters = new Dictionary<AdminAuditTrailSlot, AdminAuditTrailFilter>();
				}
				return m_Filters;
			}
			set
			{
				// Copies the entries, so later edits to the caller's dictionary don't reach the
				// command; null clears the map until the getter recreates it.
				m_Filters = value == null ? null : new Dictionary<AdminAuditTrailSlot, AdminAuditTrailFilter>(value);
			}
		}


		public int MoreRecordsHandle
		{
			get { return m_MoreRecordsHandle; }
			set { m_MoreRecordsHandle = value; }
		}


		public bool LocalAdminTrail
		{
			get { return m_LocalAdminTrail;}
			set { m_LocalAdminTrail = value; }
		}


		public int LimitReturnDataSize
		{
			get { return m_LimitReturnDataSize; }
			set { m_LimitReturnDataSize = value; }
		}


		public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
		{
			if (module == null) throw new ArgumentNullException("module");

			// Passes the command to the module's GetAdminAuditTrail and returns that result; a
			// null module throws ArgumentNullException first.
			return module.GetAdminAuditTrail(this);
		}


		public override string ToString()
		{
			string result = "Get Admin Audit Trail:";
			// Zero means no continuation is asked for, e.g. handle 5 with Local false and no
			// filters gives "Get Admin Audit Trail: WantMoreRecords=5 Local=False".
			if (m_MoreRecordsHandle != 0) 
				result += " WantMoreRecords="+m_MoreRecordsHandle;
			result += " Local="+m_LocalAdminTrail;
			if (m_LimitReturnDataSize != 0)
				result += " LimitReturnDataSize=" + m_LimitReturnDataSize;
			if (m_Filters != null && m_Filters.Any())
			{
				foreach (var kvp in m_Filters)
				{
					var slot = kvp.Key;
					var filter = kvp.Value;
					result += " Filter(" + slot + ")=" + filter;
				}
			}
			return result;
		}
	}
}
