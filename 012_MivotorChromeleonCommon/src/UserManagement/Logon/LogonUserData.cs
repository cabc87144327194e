/*
 * Holds one logged-on user's record together with the known roles and access groups, and answers
 * privilege, access-list and org-unit visibility questions for that user. An instance is built
 * from raw parts, from XML written by CreateSerializedString, or from a transfer object that
 * carries precomputed effective privileges and access groups. The effective privilege and access
 * group caches are otherwise built lazily on first read from the user's role memberships and the
 * logon role. Access-list checks first require the plain privilege, then weigh only the entries
 * naming the user or one of their effective access groups. PrivilegeDictionary performs the
 * privilege merge, and UnitTestLogonUserData overrides it with every known privilege and no group
 * membership.
 */
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
  /// <summary>
  /// Only the five CmDataMember fields are written by CreateSerializedString and read back by the
  /// string constructor; the two effective caches are not tagged, so they are rebuilt after a read.
  /// </summary>
  [CmDataContract]
  public class LogonUserData : ICmSerializable
  {
    [CmDataMember(MemberName="Roles", KnownType=typeof(Role))]
    private List<Role> m_AllRoles;

    [CmDataMember(MemberName="Groups", KnownType=typeof(AccessGroup))]
    private List<AccessGroup> m_AllAccessGroups;

    [CmDataMember(MemberName="User")]
    private FullUserData m_User;

    [CmDataMember(MemberName="LogonRole")]
    private Role m_LogonRole;

    [CmDataMember(MemberName="SiiContext")]
    private SiiContext m_SiiContext;
    private PrivilegeDictionary m_EffectivePrivileges;

    /// <summary>
    /// Used as a set of access group ids; every stored value is 1.
    /// </summary>
    private Dictionary<Guid, int> m_EffectiveAccessGroups;

    /// <summary>
    /// The role and group sequences are copied into new lists, and null becomes an empty list; a
    /// null logonRole means no logon role narrows the privileges.
    /// </summary>
    public LogonUserData(FullUserData user, IEnumerable<Role> roles, IEnumerable<AccessGroup> groups, Role logonRole)
    {
      if (user == null)
        throw new ArgumentNullException("user");
      m_User = user;
      m_AllRoles = roles == null ? new List<Role>() : new List<Role>(roles);
      m_AllAccessGroups = groups == null ? new List<AccessGroup>() : new List<AccessGroup>(groups);
      m_LogonRole = logonRole;
    }

    public LogonUserData(string serializedData)
    {
      if (serializedData == null)
        throw new ArgumentNullException("serializedData");
      var doc = new XmlDocument();
      doc.LoadXml(serializedData);
      var reader = new CmDataReader(doc);
      // Fills the tagged fields under the root name "LogonUserData"; afterwards the user is
      // mandatory, while missing lists default to empty so later loops over them do not fail on
      // null.
      reader.Source.ReadObject("LogonUserData", this, true);
      if (m_User == null)
        throw new ArgumentException("User data missing in serializedData.");
      if (m_AllRoles == null)
        m_AllRoles = new List<Role>();
      if (m_AllAccessGroups == null)
        m_AllAccessGroups = new List<AccessGroup>();
    }

    public LogonUserData(LogonUserDataTransferObject transferObject)
    {
      if (transferObject == null)
        throw new ArgumentNullException("transferObject");

      // Roles and groups come from the LogonData cache, not from the transfer object.
      m_AllRoles = new List<Role>(LogonData.AllRoles);
      m_AllAccessGroups = new List<AccessGroup>(LogonData.AllAccessGroups);

      m_LogonRole = null;
      // A transfer object without a NoUserModeUser is accepted only when user mode is enabled, and
      // one with it only when user mode is disabled (error code 23 otherwise).
      if (transferObject.NoUserModeUser == null)
      {
        if (!LogonData.IsUserModeEnabled)
          throw new UserModeNotEnabledException();
        if (transferObject.UserId == UserManagerConst.USER_ID_QUALIFICATION)
          m_User = LogonData.CreateQualificationUser();
        else
          m_User = LogonData.GetFullUserData(transferObject.UserId);
        if (transferObject.LogonRoleId != Guid.Empty)
        {
          // The loop does not break, so if several roles share the id the last one wins; an id
          // matching no role yields a new Role built from just that id and its string form.
          foreach (var role in m_AllRoles)
          {
            if (role.Id == transferObject.LogonRoleId)
              m_LogonRole = role;
          }
          if (m_LogonRole == null)
            m_LogonRole = new Role(transferObject.LogonRoleId.ToString(), transferObject.LogonRoleId);
        }
      }
      else
      {
        if (LogonData.IsUserModeEnabled)
          throw new UserManagementException(UserManagementResources.ERR_USER_MODE_ENABLED, 23);
        m_User = new FullUserData(transferObject.NoUserModeUser);
      }

      // Privileges and access groups are taken as computed by the sender instead of being derived
      // from the roles.
      m_EffectivePrivileges = new PrivilegeDictionary(transferObject);
      m_EffectiveAccessGroups = new Dictionary<Guid, int>();
      foreach (Guid accessGroup in transferObject.EffectiveAccessGroups)
        m_EffectiveAccessGroups[accessGroup] = 1;

      m_SiiContext = transferObject.SiiContext;
    }

    public virtual IDictionary<string, int> EffectivePrivileges
    {
      get
      {
        // An empty dictionary counts as not yet computed, so a user with no privileges, or a
        // transfer object that sent none, causes a rebuild from roles on every read.
        if (m_EffectivePrivileges == null || m_EffectivePrivileges.Count == 0)
          m_EffectivePrivileges = new PrivilegeDictionary(m_LogonRole, m_User, m_AllRoles);
        return m_EffectivePrivileges;
      }
    }

    public virtual Dictionary<Guid, int> EffectiveAccessGroups
    {
      get
      {
        if (m_EffectiveAccessGroups == null)
        {
          var effAccessGroups = new Dictionary<Guid, int>();
          // A logon role that has LogonAccessGroups replaces the user's own groups rather than
          // adding to them; for example a user in groups A and B logging on with a role listing
          // only C is treated as a member of C alone.
          if (m_LogonRole != null && m_LogonRole.IsLogonRole && m_LogonRole.LogonAccessGroups != null)
          {
            foreach (var accessGroup in m_LogonRole.LogonAccessGroups)
              effAccessGroups[accessGroup] = 1;
          }
          else
          {
            foreach (var accessGroup in User.AccessGroups)
              effAccessGroups[accessGroup] = 1;
          }
          m_EffectiveAccessGroups = effAccessGroups;
        }
        return m_EffectiveAccessGroups;
      }
    }

    public virtual FullUserData User
    {
      get { return m_User; }
    }

    public virtual IEnumerable<Role> AllRoles
    {
      get { return m_AllRoles; }
    }

    public virtual IEnumerable<AccessGroup> AllAccessGroups
    {
      get { return m_AllAccessGroups; }
    }

    public virtual Role LogonRole
    {
      get { return m_LogonRole; }
    }

    public virtual IEnumerable<Role> AllUserRoles
    {
      get
      {
        // Builds a new list on each read, keeping the roles from AllRoles the user is a member of.
        var userRoles = new List<Role>();
        foreach (var role in AllRoles)
        {
          if (User.IsRoleMember(role.Id))
            userRoles.Add(role);
        }
        return userRoles;
      }
    }

    public virtual OrgUnit ActiveOrgUnit
    {
      get { return LogonData.GetOrgUnit(ActiveOrgUnitId); }
    }

    public virtual Guid ActiveOrgUnitId
    {
      get
      {
        if (m_User == null)
          return OrgUnit.CommonOrgUnit.Id;
        return m_User.OrgUnit;
      }
    }

    public virtual SiiContext SiiContext
    {
      get { return m_SiiContext; }
      internal set { m_SiiContext = value; }
    }

    /// <summary>
    /// Linear search returning the first role with the id, or null when none matches or the list is
    /// null.
    /// </summary>
    private Role FindRole(Guid id)
    {
      if (m_AllRoles == null)
        return null;
      foreach (var role in m_AllRoles)
      {
        if (role.Id == id)
          return role;
      }
      return null;
    }

    public string CreateSerializedString()
    {
      var writer = new CmDataWriter();
      writer.Target.WriteObject("LogonUserData", this);
      return writer.XmlDocument.OuterXml;
    }

    public bool HasPrivilege(string privilegeId)
    {
      // The scheduler, qualification and instrument server users pass every plain privilege check
      // without consulting EffectivePrivileges.
      if (User.Id == UserManagerConst.USER_ID_SCHEDULER)
        return true;
      if (User.Id == UserManagerConst.USER_ID_QUALIFICATION)
        return true;
      if (User.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
        return true;
      return EffectivePrivileges.ContainsKey(privilegeId);
    }

    public bool HasPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit)
    {
      // This privilege is limited further: the user must belong to the common org unit or to the
      // target one, so a user of unit X asking for unit Y gets false even when holding the
      // privilege.
      if (privilegeId == "ModifyGlobalSecuritySettings")
      {
        bool allowMslSettings = (User.OrgUnit == OrgUnit.CommonOrgUnit.Id) || (User.OrgUnit == forOrgUnit);
        if (!allowMslSettings)
          return false;
      }
      return HasPrivilege(privilegeId);
    }

    public bool HasPrivilegeForOrgUnit(string privilegeId, string forOrgUnit)
    {
      var orgUnit = LogonData.TryGetOrgUnit(forOrgUnit);
      // An unknown org unit name becomes a fresh random Guid that matches no user's unit, so for
      // ModifyGlobalSecuritySettings only common-unit users pass; other privileges are unaffected.
      Guid id = orgUnit == null ? Guid.NewGuid() : orgUnit.Id;
      return HasPrivilegeForOrgUnit(privilegeId, id);
    }

    public void CheckPrivilege(string privilegeId)
    {
      if (!HasPrivilege(privilegeId))
        throw new MissingPrivilegeException(privilegeId);
    }

    public virtual bool IsAccessGroupMember(Guid accessGroupId)
    {
      return EffectiveAccessGroups.ContainsKey(accessGroupId);
    }

    public bool IsAccessGroupMemberOrSelf(Guid accessGroupOrUserId)
    {
      if (User.Id == accessGroupOrUserId)
        return true;
      return IsAccessGroupMember(accessGroupOrUserId);
    }

    public bool HasPrivilege(IEnumerable<IAccessControlEntry> accessControlList, string privilegeId)
    {
      if (!HasPrivilege(privilegeId))
        return false;
      // countAce counts all entries, while privilegedAce keeps only those whose identity is the
      // user or one of their effective access groups.
      int countAce = 0;
      var privilegedAce = new List<IAccessControlEntry>();
      if (accessControlList != null)
      {
        foreach (var ace in accessControlList)
        {
          countAce++;
          if (IsAccessGroupMemberOrSelf(ace.Identity.Id))
            privilegedAce.Add(ace);
        }
      }
      if (countAce < 1) //There are no ACEs in this valueObject
        return HasPrivilege(privilegeId);

      var hasAccessGroupAccess = false; //Do not set true. Otherwise we would also grant access to User who has no AccessGroup!
      var hasAccessGroupDeny = false;
      // An entry whose role is unknown denies unless it is Allow; a known role without the
      // privilege is ignored; a known role with it allows or denies by entry type, and the first
      // deny ends the loop. For example, matching entries Allow(R) and Deny(R) where R holds the
      // privilege give false, and a non-empty list with no matching entry also gives false.
      foreach (var ace in privilegedAce)
      {
        Role role = FindRole(ace.Role.Id);
        if (role == null)
        {
          if (ace.EntryType != AccessControlEntryType.Allow) //A non existing role could give no grant
            hasAccessGroupDeny = true;
        }
        else
        {
          if (role.HasPrivilege(privilegeId))
          {
            if (ace.EntryType == AccessControlEntryType.Allow)
              hasAccessGroupAccess = true;
            else
              hasAccessGroupDeny = true;
          }
        }
        if (hasAccessGroupDeny)
          break;
      }
      if (hasAccessGroupDeny)
        return false;
      return hasAccessGroupAccess;
    }

    public void CheckPrivilege(IEnumerable<IAccessControlEntry> accessControlList, string privilegeId)
    {
      if (!HasPrivilege(accessControlList, privilegeId))
        throw new MissingPrivilegeException(privilegeId);
    }

    public bool HasAccess(IEnumerable<IAccessControlEntry> accessControlList)
    {
      // Only the instrument server and scheduler users bypass this check; the qualification user
      // does not.
      if (User.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER || User.Id == UserManagerConst.USER_ID_SCHEDULER)
        return true;
      int countAce = 0;
      var privilegedAce = new List<IAccessControlEntry>();
      if (accessControlList != null)
      {
        foreach (var ace in accessControlList)
        {
          countAce++;
          if (IsAccessGroupMemberOrSelf(ace.Identity.Id))
            privilegedAce.Add(ace);
        }
      }
      if (countAce < 1) //There are no ACEs in this valueObject. Hence everybody has access!
        return true;
      // Any matching entry grants access, whatever its role or entry type, so a Deny entry naming
      // one of the user's groups still counts here.
      return privilegedAce.Count > 0;
    }

    public void CheckAccess(IEnumerable<IAccessControlEntry> accessControlList)
    {
      if (!HasAccess(accessControlList))
        throw new NotInAnyAccessGroupException();
    }

    public bool HasPrivilege(string accessControlList, string privilegeId)
    {
      // The string overloads convert the list text with LogonData.ConvertACL and delegate to the
      // sequence overloads.
      return HasPrivilege(LogonData.ConvertACL(accessControlList), privilegeId);
    }

    public void CheckPrivilege(string accessControlList, string privilegeId)
    {
      CheckPrivilege(LogonData.ConvertACL(accessControlList), privilegeId);
    }

    public bool HasAccess(string accessControlList)
    {
      return HasAccess(LogonData.ConvertACL(accessControlList));
    }

    public void CheckAccess(string accessControlList)
    {
      CheckAccess(LogonData.ConvertACL(accessControlList));
    }

    public bool CanSeeDataOfOrgUnit(string orgUnitName)
    {
      // Visibility is granted in order: org units disabled, no or common unit name, a user in the
      // common unit, and finally a name match with the user's unit.
      if (!LogonData.AreOrgUnitsEnabled)
        return true;
      if (string.IsNullOrEmpty(orgUnitName))
        return true;
      if (OrgUnit.IsNameOfCommonOrgUnit(orgUnitName))
        return true;
      if (ActiveOrgUnit.IsCommonOrgUnit)
        return true;
      return ActiveOrgUnit.HasName(orgUnitName);
    }

    public bool CanSeeDataOfOrgUnit(Guid orgUnitId)
    {
      if (!LogonData.AreOrgUnitsEnabled)
        return true;
      if (OrgUnit.CommonOrgUnit.Id == orgUnitId)
        return true;
      if (ActiveOrgUnit.IsCommonOrgUnit)
        return true;
      return ActiveOrgUnitId == orgUnitId;
    }

    public virtual void ReadFrom(ICmSerializationSource source)
    {
      // Dropping the privilege cache makes EffectivePrivileges rebuild it from the freshly read
      // roles and user.
      m_EffectivePrivileges = null;
    }

    public virtual void WriteTo(ICmSerializationTarget target)
    {}
  }

  internal class UnitTestLogonUserData : LogonUserData
  {
    private Dictionary<string, int> m_EffectivePrivileges;

    public UnitTestLogonUserData(FullUserData user, IEnumerable<Role> roles, IEnumerable<AccessGroup> groups, Role logonRole)
      : base(user, roles, groups, logonRole)
    {}

    public override IDictionary<string, int> EffectivePrivileges
    {
      get
      {
        if (m_EffectivePrivileges == null)
        {
          m_EffectivePrivileges = new Dictionary<string, int>();
          foreach (string privilege in Privileges.AllPrivileges)
            m_EffectivePrivileges[privilege] = 1;
        }
        return m_EffectivePrivileges;
      }
    }

    public override bool IsAccessGroupMember(Guid accessGroupId)
    {
      return false;
    }
  }

  /// <summary>
  /// A set of privilege names with value 1, built either from role memberships or straight from a
  /// transfer object.
  /// </summary>
  internal class PrivilegeDictionary : Dictionary<string, int>
  {
    public PrivilegeDictionary(Role logonRole, FullUserData user, IEnumerable<Role> allRoles)
    {
      if (user == null)
        throw new ArgumentNullException("user");
      if (allRoles == null)
        throw new ArgumentNullException("allRoles");
      AddUserRoles(user, allRoles, logonRole);
    }

    internal PrivilegeDictionary(LogonUserDataTransferObject transferObject)
    {
      if (transferObject == null)
        throw new ArgumentNullException("transferObject");
      Clear();
      foreach (string privilege in transferObject.EffectivePrivileges)
        this[privilege] = 1;
    }

    private void AddRole(Role role, Role logonRole)
    {
      if (logonRole != null)
        role = Role.MergeRolePrivilegesAND(role, logonRole);

      foreach (var priv in role.Privileges)
      {
        // Roles often share privileges, and Add would throw on a duplicate key, so existing names
        // are skipped.
        if (!ContainsKey(priv))
          Add(priv, 1);
      }
    }

    private void AddUserRoles(FullUserData user, IEnumerable<Role> allRoles, Role logonRole)
    {
      // Only roles in allRoles are considered, so a membership whose role id is absent from that
      // list adds nothing.
      foreach (var role in allRoles)
      {
        if (user.IsRoleMember(role.Id))
          AddRole(role, logonRole);
      }
    }
  }
}
