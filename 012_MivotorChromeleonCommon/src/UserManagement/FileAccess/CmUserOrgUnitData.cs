/*
 * Holds one org unit's user database content: the org unit, its policies, users, access groups and
 * roles. The data can be read through protobuf-net or through the Cm data contract attributes. A
 * file version number records which privilege migrations have been applied. Every property getter,
 * ReadFrom and the protobuf-net after-deserialization hook call UpdateToLatestFileVersion. That
 * method first makes sure a PoliciesSet exists, converting legacy Policies when present, and then
 * runs each outstanding migration once. Setters store values without migrating anything.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  using Data;

  /// <summary>
  /// The contract names GetKnownTypes only as a string, so renaming that method breaks the link.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class CmUserOrgUnitData : ICmSerializable
  {
    /// <summary>
    /// Each version step adds one privilege migration. A new migration needs a new constant,
    /// FILEVERSION_LATEST pointed at it, and a matching branch in UpdateToLatestFileVersion.
    /// </summary>
    private const int FILEVERSION_INITIAL = 0;
    private const int FILEVERSION_NEW_WORKFLOW_PRIVILEGES = 1;
    private const int FILEVERSION_NEW_MODIFYRUNNINGSEQUENCE_PRIVILEGE = 2;
    private const int FILEVERSION_NEW_EDITINJECTIONSPECIFICXICDETECTIONSETTINGS_PRIVILEGE = 3;
    private const int FILEVERSION_LATEST = FILEVERSION_NEW_EDITINJECTIONSPECIFICXICDETECTIONSETTINGS_PRIVILEGE;

    private static List<Type> s_KnownTypes;
    /// <summary>
    /// SkipConstructor means protobuf-net never runs InitNewOrgUnit, so data without field 1
    /// deserializes as 0 and gets every migration.
    /// </summary>
    [ProtoMember(1)]
    private int m_FileVersion;

    [ProtoMember(2)]
    [CmDataMember(MemberName = "OrgUnit")]
    private OrgUnit m_OrgUnit;
    [ProtoMember(3)]
    [CmDataMember(MemberName = "UserDbPolicies")]
    private PoliciesSet m_UserDbPolicies;

    [ProtoMember(4, OverwriteList = true)]
    [CmDataMember(MemberName = "Users")]
    private List<FullUserData> m_Users;

    [ProtoMember(5, OverwriteList = true)]
    [CmDataMember(MemberName = "AccessGroups")]
    private List<AccessGroup> m_AccessGroups;

    [ProtoMember(6, OverwriteList = true)]
    [CmDataMember(MemberName = "Roles")]
    private List<Role> m_Roles;

    // stays null if new (no setting)
    [CmDataMember(MemberName = "Policies")]
    private Policies m_Policies;

    public CmUserOrgUnitData()
    {
      // Starting at FILEVERSION_LATEST keeps migrations from running on data built in code.
      InitNewOrgUnit();
    }

    /// <summary>
    /// The list is built on the first call and reused after that.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (s_KnownTypes == null)
      {
        s_KnownTypes = new List<Type>
        {
          typeof(Policies),
          typeof(PoliciesSet),

          typeof(UserData),
          typeof(FullUserData),

          typeof(AccessGroup),
          typeof(Role),
        };
      }

      return s_KnownTypes;
    }

    public OrgUnit OrgUnit
    {
      get
      {
        // Every getter migrates first, so data read through any property is at FILEVERSION_LATEST
        // and has a non-null UserDatabasePolicies.
        UpdateToLatestFileVersion();
        return m_OrgUnit;
      }
      set
      {
        m_OrgUnit = value;
      }
    }

    public PoliciesSet UserDatabasePolicies
    {
      get
      {
        UpdateToLatestFileVersion();
        return m_UserDbPolicies;
      }

      set
      {
        // Clearing m_Policies stops UpdatePolicies from rebuilding from legacy data. For example,
        // assigning null makes the next get return a fresh, empty PoliciesSet.
        m_UserDbPolicies = value;
        m_Policies = null; // if set, then set it to null
      }
    }

    public IEnumerable<FullUserData> Users
    {
      get
      {
        UpdateToLatestFileVersion();

        if (m_Users == null)
        {
          m_Users = new List<FullUserData>();
        }
        return m_Users;
      }

      set
      {
        if (value == null)
        {
          m_Users = null;
          return;
        }
        m_Users = new List<FullUserData>(value);
      }
    }

    public IEnumerable<AccessGroup> AccessGroups
    {
      get
      {
        UpdateToLatestFileVersion();

        if (m_AccessGroups == null)
        {
          m_AccessGroups = new List<AccessGroup>();
        }

        return m_AccessGroups;
      }

      set
      {
        if (value == null)
        {
          m_AccessGroups = null;
          return;
        }
        m_AccessGroups = new List<AccessGroup>(value);
      }
    }

    public IEnumerable<Role> Roles
    {
      get
      {
        UpdateToLatestFileVersion();

        if (m_Roles == null)
        {
          m_Roles = new List<Role>();
        }

        return m_Roles;
      }

      set
      {
        if (value == null)
        {
          m_Roles = null;
          return;
        }
        m_Roles = new List<Role>(value);
      }
    }

    /// <summary>
    /// Resets the instance to an empty org unit at the latest version; m_OrgUnit is left unchanged.
    /// Collections and policies come back empty on their next get.
    /// </summary>
    public void InitNewOrgUnit()
    {
      m_Policies = null;
      m_UserDbPolicies = null;

      m_Users = null;
      m_AccessGroups = null;
      m_Roles = null;

      m_FileVersion = FILEVERSION_LATEST;
    }

    /// <summary>
    /// A legacy Policies object read through the Cm contract is converted once. Without one, an
    /// empty set is created.
    /// </summary>
    private void UpdatePolicies()
    {
      if (m_UserDbPolicies != null)
      {
        return;
      }

      if (m_Policies == null)
      {
        m_UserDbPolicies = new PoliciesSet();
      }
      else
      {
        m_UserDbPolicies = m_Policies.ToPoliciesSet();
      }
    }

    /// <summary>
    /// For each role, the three new privileges are set to whatever ExecuteEWorkflow holds, so a
    /// role without it has them set to false as well.
    /// </summary>
    private void UpdateEWorkflowPrivileges()
    {
      if (m_Roles == null)
      {
        return;
      }

      // grant new privilege to all roles with old privilege "ExecuteEWorkflow"
      bool has;
      foreach (var role in m_Roles)
      {
        has = role.HasPrivilege("ExecuteEWorkflow");
        role.SetPrivilege("RunEWorkflowInDevelopment", has);
        role.SetPrivilege("RunEWorkflowReadyForUse", has);
        role.SetPrivilege("RunEWorkflowRetired", has);
      }
    }

    private void UpdateModifyRunningSequence()
    {
      if (m_Roles == null)
      {
        return;
      }

      //add a copy of privilege ModifySequence as ModifyRunningSequence to keep permission setteings of 6.8.0 unchanged
      bool has;
      foreach (var role in m_Roles)
      {
        has = role.HasPrivilege("ModifySequence");
        role.SetPrivilege("ModifyRunningSequence", has);
      }
    }

    private void UpdateEditInjectionSpecificXicDetectionSettings()
    {
      if (m_Roles == null)
      {
        return;
      }

      //add a copy of privilege ModifyProcessingMethod as EditInjectionSpecificXicDetectionSettings to keep permission setteings of 6.8.4 unchanged
      bool has;
      foreach (var role in m_Roles)
      {
        has = role.HasPrivilege("ModifyProcessingMethod");
        role.SetPrivilege("EditInjectionSpecificXicDetectionSettings", has);
      }
    }

    /// <summary>
    /// Example: a file at version 1 skips the EWorkflow step, runs the ModifyRunningSequence and
    /// EditInjectionSpecificXicDetectionSettings steps, and ends at 3. A second call returns early
    /// after the policies check.
    /// </summary>
    private void UpdateToLatestFileVersion()
    {
      // This check runs before the version test, so policies are filled in even for data that is
      // already current.
      if (m_UserDbPolicies == null)
      {
        UpdatePolicies();
      }

      if (m_FileVersion >= FILEVERSION_LATEST)
      {
        return;
      }

      // These are separate ifs, not else-ifs, so an old file passes through every later step in
      // order.
      if (m_FileVersion < FILEVERSION_NEW_WORKFLOW_PRIVILEGES)
      {
        UpdateEWorkflowPrivileges();
      }
      if (m_FileVersion < FILEVERSION_NEW_MODIFYRUNNINGSEQUENCE_PRIVILEGE)
      {
        UpdateModifyRunningSequence();
      }
      if (m_FileVersion < FILEVERSION_NEW_EDITINJECTIONSPECIFICXICDETECTIONSETTINGS_PRIVILEGE)
      {
        UpdateEditInjectionSpecificXicDetectionSettings();
      }

      m_FileVersion = FILEVERSION_LATEST;
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // When ReadInteger returns false, the data counts as version 0 and is fully migrated.
      if (!source.ReadInteger("FileVersion", out m_FileVersion, false))
      {
        m_FileVersion = FILEVERSION_INITIAL;
      }

      UpdateToLatestFileVersion();
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      // The version is written as held and is not migrated first.
      target.WriteInteger("FileVersion", m_FileVersion);
    }

    [ProtoAfterDeserialization]
    private void AfterProtoDeserialization()
    {
      UpdateToLatestFileVersion();
    }
  }
}
