/*
 * Carries the user-management data a module returns (users, full user records, access groups,
 * roles, org units, their member lists, per-org-unit policy sets, server info, history and
 * org-unit data) in a form that both the CmData serializer and protobuf-net can write. Every
 * stored field is private. The public properties hand out lazily created empty collections and
 * copy any sequence they are given. Two older shapes can still be read: a single Policies object,
 * which the policy accessors map onto the common org unit, and a per-user admin-rights dictionary.
 * Org-unit data is held pre-serialized, either as a base64 CmData string or as protobuf bytes, and
 * is decoded on each read.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  /// <summary>
  /// Protobuf-net skips the constructor when deserializing, so any field it does not receive stays
  /// null; the getters below cover that by creating empty collections on demand. A member with a
  /// CmDataMember but no ProtoMember, or the reverse, exists in only one of the two wire forms.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetCmUserDataResult : CmUserResultBase
  {
    [ProtoMember(1)]
    [CmDataMember(MemberName="Error")]
    private string m_ErrorMessage;

    /// <summary>
    /// OverwriteList makes protobuf-net replace the list instead of appending to one that already
    /// exists; the other list fields use the same setting.
    /// </summary>
    [ProtoMember(2, OverwriteList=true)]
    [CmDataMember(MemberName = "UserList", KnownType = typeof(UserData))]
    private List<UserData> m_UserList;

    [CmDataMember(MemberName = "FullUserDataList", KnownType = typeof(FullUserData))]
    [ProtoMember(3, OverwriteList = true)]
    private List<FullUserData> m_FullUserDataList;

    [ProtoMember(4, OverwriteList=true)]
    [CmDataMember(MemberName = "AccessGroups", KnownType = typeof(AccessGroup))]
    private List<AccessGroup> m_AccessGroups;

    [ProtoMember(5, OverwriteList=true)]
    [CmDataMember(MemberName = "Roles", KnownType = typeof(Role))]
    private List<Role> m_Roles;

    [ProtoMember(6, OverwriteList=true)]
    [CmDataMember(MemberName = "OrgUnits", KnownType = typeof(OrgUnit))]
    private List<OrgUnit> m_OrgUnits;

    [ProtoMember(7, OverwriteList=true)]
    [CmDataMember(MemberName = "AccessGroupMembers", KnownType = typeof(AccessGroupMemberList))]
    private List<AccessGroupMemberList> m_AccessGroupMembers;

    [CmDataMember(MemberName = "RoleMembers", KnownType = typeof(RoleMemberList))]
    [ProtoMember(8, OverwriteList=true)]
    private List<RoleMemberList> m_RoleMembers;

    /// <summary>
    /// Has no ProtoMember, so it only arrives through the CmData form; UserDbPolicies and
    /// TryGetPoliciesSetOfOrgUnit read it when no per-org-unit dictionary is present.
    /// </summary>
    [CmDataMember(MemberName = "Policies")] // no longer used (not sent anymore, but is still used for upgrade from 7.2 server)
    private Policies m_Policies;

    /// <summary>
    /// Keyed by org unit id; unlike the list fields, its getter does not create an empty instance.
    /// </summary>
    [CmDataMember(MemberName = "UserDbPolicies", KnownType = typeof(PoliciesSet))]
    [ProtoMember(9)]
    private Dictionary<Guid, PoliciesSet> m_UserDbPolicies;

    [ProtoMember(10)]
    [CmDataMember(MemberName = "ServerInfo")]
    private UserServerInfo m_ServerInfo;

    [ProtoMember(11, OverwriteList=true)]
    [CmDataMember(MemberName = "History", KnownType = typeof(HistoryEntry))]
    private List<HistoryEntry> m_History;

    [CmDataMember(MemberName = "HasMoreHistory")]
    [ProtoMember(12)]
    private int m_HasMoreHistory;

    [CmDataMember(MemberName = "FullOrgUnitData")]
    [ProtoMember(13)]
    private string m_FullOrgUnitData; // base64 string of compressed-serialized CmUserOrgUnitData

    /// <summary>
    /// Protobuf-only counterpart of m_FullOrgUnitData that holds the org-unit data already
    /// serialized; FullOrgUnitData prefers it when both are set.
    /// </summary>
    [ProtoMember(14)]
    private byte[] m_FullOrgUnitDataProtoBuf;

    /// <summary>
    /// Protobuf-only; it is reached through UserAdminRights and TryGetUserAdminRightsOfUser.
    /// </summary>
    [ProtoMember(15, OverwriteList=true)]
    private Dictionary<Guid, UserAdminRights> m_UserAdminRights; // 7.2 server or earlier only!

    public GetCmUserDataResult() { }

    public Policies Policies  // no longer used (not sent anymore, but is still used for upgrade from 7.2 server)
    {
      get { return m_Policies; }
      set { m_Policies = value; }
    }

    public string ErrorMessage
    {
      get { return m_ErrorMessage; }
      set { m_ErrorMessage = value; }
    }

    public IEnumerable<UserData> UserList
    {
      get
      {
        // A missing list is replaced with an empty one, which is kept, so callers never get null;
        // the other collection getters follow the same pattern.
        if (m_UserList == null)
        {
          m_UserList = new List<UserData>();
        }

        return m_UserList;
      }

      set
      {
        // Copies the incoming sequence, so later changes to the caller's collection do not leak
        // in; null clears the field, and the next get then yields a new empty list.
        m_UserList = value == null ? null : new List<UserData>(value);
      }
    }

    public IEnumerable<FullUserData> FullUserDataList
    {
      get
      {
        if (m_FullUserDataList == null)
        {
          m_FullUserDataList = new List<FullUserData>();
        }

        return m_FullUserDataList;
      }

      set
      {
        m_FullUserDataList = value == null ? null : new List<FullUserData>(value);
      }
    }

    public IDictionary<Guid, UserAdminRights> UserAdminRights
    {
      get
      {
        if (m_UserAdminRights == null)
        {
          m_UserAdminRights = new Dictionary<Guid, UserAdminRights>();
        }

        return m_UserAdminRights;
      }

      set
      {
        if (value == null) // 7.2 server or earlier only!
        {
          m_UserAdminRights = null;
          return;
        }

        // Copies the entries, so the caller's dictionary stays separate from this object.
        m_UserAdminRights = new Dictionary<Guid, UserAdminRights>(value);
      }
    }

    public IEnumerable<AccessGroup> AccessGroups
    {
      get
      {
        if (m_AccessGroups == null)
        {
          m_AccessGroups = new List<AccessGroup>();
        }

        return m_AccessGroups;
      }

      set
      {
        m_AccessGroups = value == null ? null : new List<AccessGroup>(value);
      }
    }

    public IEnumerable<Role> Roles
    {
      get
      {
        if (m_Roles == null)
        {
          m_Roles = new List<Role>();
        }

        return m_Roles;
      }

      set
      {
        m_Roles = value == null ? null : new List<Role>(value);
      }
    }

    public IEnumerable<OrgUnit> OrgUnits
    {
      get
      {
        if (m_OrgUnits == null)
        {
          m_OrgUnits = new List<OrgUnit>();
        }

        return m_OrgUnits;
      }

      set
      {
        m_OrgUnits = value == null ? null : new List<OrgUnit>(value);
      }
    }

    public IEnumerable<AccessGroupMemberList> AccessGroupMembers
    {
      get
      {
        if (m_AccessGroupMembers == null)
        {
          m_AccessGroupMembers = new List<AccessGroupMemberList>();
        }

        return m_AccessGroupMembers;
      }

      set
      {
        m_AccessGroupMembers = value == null ? null : new List<AccessGroupMemberList>(value);
      }
    }

    public IEnumerable<RoleMemberList> RoleMembers
    {
      get
      {
        if (m_RoleMembers == null)
        {
          m_RoleMembers = new List<RoleMemberList>();
        }

        return m_RoleMembers;
      }

      set
      {
        m_RoleMembers = value == null ? null : new List<RoleMemberList>(value);
      }
    }

    public IDictionary<Guid, PoliciesSet> UserDbPolicies
    {
      get
      {
        // Unlike the other collection getters, this one can return null, which happens when
        // neither the dictionary nor the old Policies object is set.
        if (m_UserDbPolicies != null)
        {
          return m_UserDbPolicies;
        }

        // Example: only Policies P was received, so the first read builds { CommonOrgUnit.Id:
        // P.ToPoliciesSet() } and caches it. Later reads return that same dictionary, and once it
        // is cached TryGetPoliciesSetOfOrgUnit looks only in it.
        if (m_Policies != null)
        {
          // convert all policies to common org unit
          m_UserDbPolicies = new Dictionary<Guid, PoliciesSet>();
          m_UserDbPolicies[OrgUnit.CommonOrgUnit.Id] = m_Policies.ToPoliciesSet();
        }

        return m_UserDbPolicies;
      }

      set
      {
        m_UserDbPolicies = value == null ? null : new Dictionary<Guid, PoliciesSet>(value);
      }
    }

    public UserServerInfo ServerInfo
    {
      get { return m_ServerInfo; }
      set { m_ServerInfo = value; }
    }

    public IEnumerable<HistoryEntry> History
    {
      get
      {
        if (m_History == null)
        {
          m_History = new List<HistoryEntry>();
        }

        return m_History;
      }

      set
      {
        m_History = value == null ? null : new List<HistoryEntry>(value);
      }
    }

    public int HasMoreHistory
    {
      get { return m_HasMoreHistory; }
      set { m_HasMoreHistory = value; }
    }

    public void SetFullOrgUnitData_CmSerialized(CmUserOrgUnitData value)
    {
      if (value == null)
      {
        m_FullOrgUnitData = null;
        return;
      }
      // Compresses the CmData serialization and stores it as base64 text, while null clears the
      // field. This leaves m_FullOrgUnitDataProtoBuf untouched, and if that field is also set it
      // wins on read.
      byte[] result = CmDataWriter.SerializeObjectToCompressedData(value);
      m_FullOrgUnitData = Convert.ToBase64String(result);
    }

    public void SetFullOrgUnitData_ProtoBufSerialized(CmUserOrgUnitData value)
    {
      // Stores protobuf bytes. It does not clear the base64 form, but the FullOrgUnitData getter
      // checks these bytes first.
      m_FullOrgUnitDataProtoBuf = ProtoBufImpl.SerializeToMemory<CmUserOrgUnitData>(value);
    }

    public CmUserOrgUnitData FullOrgUnitData
    {
      get
      {
        // Decodes on every access instead of caching, so each read pays the deserialization cost.
        // Protobuf bytes take priority over the base64 CmData string, and with neither set the
        // result is null.
        if (m_FullOrgUnitDataProtoBuf != null)
        {
          return ProtoBufImpl.DeserializeFromMemory<CmUserOrgUnitData>(m_FullOrgUnitDataProtoBuf);
        }
        if (m_FullOrgUnitData != null)
        {
          byte[] data = Convert.FromBase64String(m_FullOrgUnitData);
          return CmDataReader.DeserializeObjectFromCompressedData<CmUserOrgUnitData>(data);
        }
        return null;
      }
    }

    public string FullOrgUnitDataBase64 
    { 
      get { return m_FullOrgUnitData;  } 
    }

    public byte[] FullOrgUnitDataProtoBuf
    {
      get { return m_FullOrgUnitDataProtoBuf; } 
      set { m_FullOrgUnitDataProtoBuf = value; } 
    }

    public PoliciesSet TryGetPoliciesSetOfOrgUnit(Guid orgUnitId)
    {
      // When the dictionary exists it is the only source: a missing key yields null even if the
      // old Policies object is also set.
      if (m_UserDbPolicies != null)
      {
        PoliciesSet result;
        m_UserDbPolicies.TryGetValue(orgUnitId, out result);
        return result;
      }

      // Without the dictionary, only the common org unit resolves, and the old Policies object is
      // converted afresh on each call; any other org unit id returns null.
      if (orgUnitId == OrgUnit.CommonOrgUnit.Id && m_Policies != null)
      {
        return m_Policies.ToPoliciesSet();
      }
    
      return null;
    }

    public UserDatabasePolicies TryGetPoliciesOfOrgUnit(Guid orgUnitId)
    {
      // Wraps the set from TryGetPoliciesSetOfOrgUnit, passing its null through.
      PoliciesSet ps = TryGetPoliciesSetOfOrgUnit(orgUnitId);
      if (ps == null)
      {
        return null;
      }

      return new UserDatabasePolicies(ps);
    }

    public UserAdminRights TryGetUserAdminRightsOfUser(Guid userId) // only implemented for client 7.2 SP1 or earlier, not implemented for >= 7.3:
    {
      // Returns null when no admin-rights dictionary was received; an unknown user id also yields
      // null through TryGetValue.
      if (m_UserAdminRights == null)
      {
        return null;
      }

      UserAdminRights result;
      m_UserAdminRights.TryGetValue(userId, out result);
      return result;
    }
  }
}
