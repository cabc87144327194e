/*
 * Requests entity data from a user management module: each Want flag, id list or filter switches
 * on one part of the answer, and anything left false, null or zero is not requested. Fields are
 * mapped twice, by protobuf-net tags and by CmDataMember names, and the two sets differ:
 * WantPolicies has only a name, while WantFullOrgUnitContentProtoBuf and WantUserAdminRights have
 * only tags. ExecuteOnModule hands the command to the module's GetCmUserData, and ToString
 * summarizes the active requests.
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
	/// <summary>
	/// Command class: Gets entity data from the user management module.
	/// Get to each requested info, a specific "WantX" property has to be set (e.g. "WantUser", "WantRoles").
	/// </summary>
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	[CmDataContract]
	public class GetCmUserDataCommand : CmUserCommandBase
	{
		/// <summary>
		/// The tag numbers are the wire identity; renumbering or reusing one makes previously
		/// serialized commands decode into the wrong fields.
		/// </summary>
		[ProtoMember(1), CmDataMember(MemberName = "WantUserList")]
		private bool m_WantUserList;
		/// <summary>
		/// ToString prints this only when set, last and in parentheses.
		/// </summary>
		[ProtoMember(2), CmDataMember(MemberName = "OrgUnitFilter")]
		private Guid? m_OrgUnitFilter;
		[ProtoMember(3), CmDataMember(MemberName = "WantAccessGroups")]
		private bool m_WantAccessGroups;
		[ProtoMember(4), CmDataMember(MemberName = "WantRoles")]
		private bool m_WantRoles;
		[ProtoMember(5), CmDataMember(MemberName = "WantOrgUnits")]
		private bool m_WantOrgUnits;
		[ProtoMember(6), CmDataMember(MemberName = "WantFullUserData")]
		private List<Guid> m_WantFullUserData;
		[ProtoMember(7), CmDataMember(MemberName = "WantFullUserDataByName")]
		private string m_WantFullUserDataByName;
		[ProtoMember(8), CmDataMember(MemberName = "WantAccessGroupMembers")]
		private List<Guid> m_WantAccessGroupMembers;
		[ProtoMember(9), CmDataMember(MemberName = "WantRoleMembers")]
		private List<Guid> m_WantRoleMembers;
		/// <summary>
		/// With no ProtoMember, this flag is left out when protobuf-net serializes the command,
		/// since UseProtoMembersOnly is set.
		/// </summary>
		[CmDataMember(MemberName = "WantPolicies")]
		private bool m_WantPolicies;
		[ProtoMember(10), CmDataMember(MemberName = "WantOrgUnitPolicies")]
		private List<Guid> m_WantOrgUnitPolicies;
		[ProtoMember(11), CmDataMember(MemberName = "WantServerInfo")]
		private bool m_WantServerInfo;
		[ProtoMember(12), CmDataMember(MemberName = "WantHistory")]
		private HistoryFilter m_WantHistory;
		[ProtoMember(13), CmDataMember(MemberName = "WantMoreHistory")]
		private int m_WantMoreHistory;
		[ProtoMember(14), CmDataMember(MemberName = "WantFullOrgUnitContent")]
		private Guid? m_WantFullOrgUnitContent;
		[ProtoMember(15)]
		private Guid? m_WantFullOrgUnitContentProtoBuf;
		/// <summary>
		/// OverwriteList makes deserialization replace the list instead of appending to one already
		/// present.
		/// </summary>
		[ProtoMember(16, OverwriteList = true)]
		private List<Guid> m_WantUserAdminRights;
        
		/// <summary>
		/// protobuf-net skips this constructor (SkipConstructor), so after deserialization every
		/// field holds its default: lists null, flags false, numbers zero.
		/// </summary>
		public GetCmUserDataCommand()
		{
		}

		public Guid? WantFullOrgUnitContent
		{
			get { return m_WantFullOrgUnitContent; }
			set { m_WantFullOrgUnitContent = value; }
		}


		/// <summary>
		/// A separate field from WantFullOrgUnitContent with its own tag; setting one does not set
		/// the other.
		/// </summary>
		public Guid? WantFullOrgUnitContentProtoBuf
		{
			get { return m_WantFullOrgUnitContentProtoBuf; }
			set { m_WantFullOrgUnitContentProtoBuf = value; }
		}


		/// <summary>True means: Get names of all user managemententities of the requested group type.</summary>
		public bool WantUserList
		{
			get { return m_WantUserList; }
			set { m_WantUserList = value; }
		}


		public bool WantRoles
		{
			get { return m_WantRoles; }
			set { m_WantRoles = value; }
		}


		public bool WantAccessGroups
		{
			get { return m_WantAccessGroups; }
			set { m_WantAccessGroups = value; }
		}


		public bool WantOrgUnits
		{
			get { return m_WantOrgUnits; }
			set { m_WantOrgUnits = value; }
		}


		/// <summary>
		/// The getter hands back the stored list itself, while the setter copies the ids into a new
		/// list, with null meaning not requested. An empty list still counts as a request, and
		/// ToString shows it as "WantFullUserData(0)".
		/// </summary>
		public IEnumerable<Guid> WantFullUserData
		{
			get { return m_WantFullUserData; }
			set { m_WantFullUserData = value == null ? null : new List<Guid>(value); }
		}
		
		/// <summary>
		/// Follows the same copy-on-set rule as the other id lists, but has a protobuf tag and no
		/// CmDataMember name, and ToString leaves it out.
		/// </summary>
		public IEnumerable<Guid> WantUserAdminRights
		{
			get { return m_WantUserAdminRights; }
			set { m_WantUserAdminRights = value == null ? null : new List<Guid>(value); }
		}


		/// <summary>Gets full data for one user, specified by user name instead of user id.</summary>
		public string WantFullUserDataByName
		{
			// ToString treats any non-null value, even an empty string, as a request.
			get { return m_WantFullUserDataByName; }
			set { m_WantFullUserDataByName = value; }
		}


		public IEnumerable<Guid> WantAccessGroupMembers
		{
			get { return m_WantAccessGroupMembers; }
			set { m_WantAccessGroupMembers = value == null ? null : new List<Guid>(value); }
		}


		public IEnumerable<Guid> WantRoleMembers
		{
			get { return m_WantRoleMembers; }
			set { m_WantRoleMembers = value == null ? null : new List<Guid>(value); }
		}

		public bool WantPolicies
		{
			get { return m_WantPolicies; }
			set { m_WantPolicies = value; }
		}

		public IEnumerable<Guid> WantOrgUnitPolicies
		{
			get { return m_WantOrgUnitPolicies; }
			set { m_WantOrgUnitPolicies = value == null ? null : new List<Guid>(value); }
		}

		public bool WantServerInfo
		{
			get { return m_WantServerInfo; }
			set { m_WantServerInfo = value; }
		}

		/// <summary>
		/// Any non-null filter counts as a request; ToString names it without showing its content.
		/// </summary>
		public HistoryFilter WantHistory
		{
			get { return m_WantHistory; }
			set { m_WantHistory = value; }
		}

		/// <summary>
		/// Zero means not requested; for example, 4 is shown as "WantMoreHistory(4)".
		/// </summary>
		public int WantMoreHistory
		{
			get { return m_WantMoreHistory; }
			set { m_WantMoreHistory = value; }
		}

		public Guid? OrgUnitFilter
		{
			get { return m_OrgUnitFilter; }
			set { m_OrgUnitFilter = value; }
		}

		public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
		{
			if (module == null) throw new ArgumentNullException("module");

			// Passes the command to the module's GetCmUserData and returns that result unchanged;
			// a null module throws first.
			return module.GetCmUserData(this);
		}


		public override string ToString()
		{
			// Items appear in a fixed order, not the order they were set. For example, WantRoles
			// true and three ids in WantFullUserData give "Get CmUser Data: WantRoles
			// WantFullUserData(3)", and WantPolicies never appears.
			string result = "Get CmUser Data:";
			if (m_WantServerInfo)
				result += " WantServerInfo";
			if (m_WantUserList)
				result += " WantUserList";
			if (m_WantAccessGroups)
				result += " WantAccessGroups";
			if (m_WantRoles)
				result += " WantRoles";
			if (m_WantOrgUnits)
				result += " WantOrgUnits";
			if (m_WantFullUserData != null)
				result += " WantFullUserData(" + m_WantFullUserData.Count + ")";
			if (m_WantFullUserDataByName != null)
				result += " WantFullUserDataByName(" + m_WantFullUserDataByName + ")";
			if (m_WantAccessGroupMembers != null)
				result += " WantAccessGroupMembers(" + m_WantAccessGroupMembers.Count + ")";
			if (m_WantRoleMembers != null)
				result += " WantRoleMembers(" + m_WantRoleMembers.Count + ")";
			if (m_WantOrgUnitPolicies != null)
				result += " WantOrgUnitPolicies(" + m_WantOrgUnitPolicies.Count + ")";
			if (m_WantFullOrgUnitContent != null)
				result += " WantFullOrgUnitContent(" + m_WantFullOrgUnitContent + ")";
			if (m_WantFullOrgUnitContentProtoBuf != null)
				result += " WantFullOrgUnitContentProtoBuf(" + m_WantFullOrgUnitContentProtoBuf + ")";

			if (m_WantHistory != null)
				result += " WantHistory";
			if (m_WantMoreHistory != 0)
				result += " WantMoreHistory(" + m_WantMoreHistory + ")";

			if (m_OrgUnitFilter != null)
				result += " (OrgUnitFilter: " + m_OrgUnitFilter + ")";

			return result;
		}


	}
}
